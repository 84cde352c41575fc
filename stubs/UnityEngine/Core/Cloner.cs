// Stand-in for the Unity engine: Instantiate's deep clone of a hierarchy, with references into it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<Tuple<Component, Component>> pairs = new List<Tuple<Component, Component>>();
			GameObject clone = CopyTree(go, map, pairs);
			foreach (Tuple<Component, Component> p in pairs) CopyFields(p.Item1, p.Item2, map);
			clone.name = go.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, false);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			// Unity runs Awake and OnEnable of the clone inside Instantiate. Here, while Engine is
			// deferring (inside Build, BuildPrefab or a scene builder), they wait until Engine
			// wakes the deferred objects.
			if (!Engine.Deferring) Engine.AwakenTree(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<Tuple<Component, Component>> pairs)
		{
			GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			copy.active = source.active;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			map[source] = copy;
			map[source.transform] = copy.transform;
			pairs.Add(Tuple.Create((Component)source.transform, (Component)copy.transform));
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
				pairs.Add(Tuple.Create(c, cc));
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, pairs);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static readonly Assembly engineAssembly = typeof(Object).Assembly;
		static bool Serialized(FieldInfo f)
		{
			// Readonly fields pass this test and are copied, while Unity's serialization skips
			// them.
			if (f.IsStatic || f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.DeclaringType.Assembly == engineAssembly || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object value;
					if (TryRemap(f.GetValue(source), map, out value)) f.SetValue(target, value);
				}
		}

		/// <summary>The value the clone's field takes; false where the type is not serialized (the clone keeps its initialiser).</summary>
		static bool TryRemap(object value, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null) return true;
			Type type = value.GetType();
			if (value is Object)
			{
				object mapped;
				if (map.TryGetValue(value, out mapped)) result = mapped;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return true;
			if (type.IsValueType) return true;
			// One instance referenced from two fields gets one shared copy through the map. Unity
			// serializes a plain class inline, so each field of its clone gets a separate copy.
			if (map.ContainsKey(value)) { result = map[value]; return true; }
			if (type.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) { object v; if (TryRemap(src.GetValue(i), map, out v)) dst.SetValue(v, i); }
				result = dst;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) { object v; TryRemap(item, map, out v); dst.Add(v); }
				result = dst;
				return true;
			}
			if (type.Assembly == engineAssembly && value is IDictionary)
			{
				IDictionary dst = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in (IDictionary)value) { object v; TryRemap(e.Value, map, out v); dst[e.Key] = v; }
				result = dst;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) || value is UnityEventBase)
			{
				object copy = Activator.CreateInstance(type, true);
				map[value] = copy;
				CopyFields(value, copy, map);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
