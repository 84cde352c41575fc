// Stand-in for the Unity engine: GameObject (components, activation, tags, layers, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal Transform transformComponent;
		[NonSerialized] internal bool active = true;
		[NonSerialized] internal bool keptOnLoad;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal int creationOrder;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.gameObject = this;
			this.components.Add(transformComponent);
			Engine.Register(this);
			foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transformComponent.parentTransform == null || transformComponent.parentTransform.gameObject.activeInHierarchy); }
		}
		internal bool IsLive { get { return !destroyed && !transform.root.gameObject.isAsset; } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy) Engine.HierarchyActiveChanged(this, !before);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (IsLive && activeInHierarchy && !Engine.Deferring) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
		}
		/// <summary>
		/// Components on inactive parents are returned too, whereas Unity's GetComponentInParent
		/// without includeInactive skips inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A method that no component defines is silently ignored here. Unity's SendMessage
			// logs an error by default, since its options default to requiring a receiver.
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Engine.Send(c, methodName, value == null ? new object[0] : new[] { value });
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform; int i = path.Length - 1;
				while (i > 0 && t.parentTransform != null && t.parentTransform.name == path[i - 1]) { t = t.parentTransform; i--; }
				if (i == 0 && (!name.StartsWith("/") || t.parentTransform == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag just gives an empty array here, unlike Unity, which throws for a
			// tag not defined in the tag manager.
			return Engine.LiveObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectField;
		public GameObject gameObject { get { return gameObjectField; } internal set { gameObjectField = value; } }
		public Transform transform { get { return gameObjectField.transformComponent; } }
		public override string name { get { return gameObjectField.name; } set { gameObjectField.name = value; } }
		public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }
		public bool CompareTag(string t) { return gameObjectField.tag == t; }
		public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null) { gameObjectField.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool enabledField = true;
		[NonSerialized] internal bool awoken, started, enableCalled;
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (awoken && gameObject.activeInHierarchy && gameObject.IsLive)
				{
					if (value) Engine.CallOnEnable(this); else Engine.CallOnDisable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
	}
}
