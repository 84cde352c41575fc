// Stand-in for the Unity engine: the player loop the host drives (lifecycle messages, simulated time, coroutines,
// delayed destruction, scenes built in code by registered builders).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public enum Phase { Fixed, Update, EndOfFrame }
		internal class PendingInvoke { public MonoBehaviour owner; public string method; public float at, repeat; }
		class PendingDestroy { public Object target; public float at; }

		/// <summary>Simulated seconds that each frame advances.</summary>
		public static float FrameStep = 0.02f;
		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static int deferring, creationCounter;
		internal static string activeScene = "";
		/// <summary>Called after a scene's builder ran, before its objects wake up (the network layer uses it).</summary>
		public static event Action<string> SceneBuilt;
		/// <summary>Called after each fixed step's FixedUpdate (the physics runs here).</summary>
		public static event Action FixedStepDone;
		/// <summary>Number of exceptions thrown by game code and logged, as the Unity player would log them.</summary>
		public static int ExceptionCount;

		internal static bool Deferring { get { return deferring > 0; } }

		internal static void Register(GameObject go)
		{
			go.creationOrder = creationCounter++;
			objects.Add(go);
		}
		public static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => o.IsLive).ToArray(); }
		public static IEnumerable<GameObject> RootObjects() { return LiveObjects().Where(o => o.transform.parent == null); }

		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; if (!sceneOrder.Contains(name)) sceneOrder.Add(name); }
		internal static string SceneName(int index) { return sceneOrder[index]; }
		internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		internal static AsyncOperation RequestScene(string name)
		{
			if (!sceneBuilders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return null; }
			pendingScene = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		/// <summary>Builds a prefab: objects made by the builder are assets, outside the scenes, with no lifecycle until instantiated.</summary>
		public static GameObject BuildPrefab(string name, Action<GameObject> builder)
		{
			deferring++;
			GameObject go;
			try { go = new GameObject(name); builder(go); }
			finally { deferring--; }
			go.isAsset = true;
			return go;
		}

		/// <summary>Runs code whose new objects wake up together at its end, as objects of a loaded scene do.</summary>
		public static void Build(Action builder)
		{
			deferring++;
			try { builder(); }
			finally { deferring--; }
			if (deferring == 0) AwakenAll();
		}

		static void LoadPendingScene()
		{
			string name = pendingScene; AsyncOperation op = pendingOperation;
			pendingScene = null; pendingOperation = null;
			foreach (GameObject root in RootObjects()) if (!root.keptOnLoad) DestroyNow(root);
			activeScene = name;
			Time.levelLoadTime = Time.time;
			deferring++;
			try
			{
				sceneBuilders[name]();
				if (SceneBuilt != null) SceneBuilt(name);
			}
			finally { deferring--; }
			AwakenAll();
			if (op != null) op.isDone = true;
			SceneManagement.SceneManager.RaiseSceneLoaded(name);
		}

		static void AwakenAll()
		{
			foreach (GameObject go in LiveObjects().OrderBy(o => o.creationOrder))
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) Awaken(c);
		}
		internal static void AwakenTree(GameObject root)
		{
			if (!root.activeInHierarchy || !root.IsLive) return;
			foreach (Component c in root.components.ToArray()) Awaken(c);
			foreach (Transform child in root.transform.children.ToArray()) AwakenTree(child.gameObject);
		}

		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.awoken || b.destroyed) return;
			b.awoken = true;
			Send(b, "Awake", null);
			if (b.enabled && b.gameObject.activeInHierarchy) CallOnEnable(b);
		}
		internal static void CallOnEnable(Behaviour b) { if (b.enableCalled) return; b.enableCalled = true; Send(b, "OnEnable", null); }
		internal static void CallOnDisable(Behaviour b) { if (!b.enableCalled) return; b.enableCalled = false; Send(b, "OnDisable", null); }

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (!go.IsLive || Deferring) return;
			if (nowActive) { AwakenTree(go); EnableTree(go); }
			else DisableTree(go);
		}
		static void EnableTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) { Behaviour b = c as Behaviour; if (b != null && b.awoken && b.enabled) CallOnEnable(b); }
			foreach (Transform child in go.transform.children.ToArray()) EnableTree(child.gameObject);
		}
		static void DisableTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null) continue;
				CallOnDisable(b);
				foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
			}
			foreach (Transform child in go.transform.children.ToArray()) DisableTree(child.gameObject);
		}

		internal static void ScheduleDestroy(Object target, float delay) { destroys.Add(new PendingDestroy { target = target, at = Time.time + delay }); }

		internal static void DestroyNow(Object target)
		{
			if (target.destroyed) return;
			GameObject go = target as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = target as Component;
			if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
			target.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				CallOnDisable(b);
				if (b.awoken) Send(b, "OnDestroy", null);
				foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
				invokes.RemoveAll(i => i.owner == b);
			}
			c.destroyed = true;
		}

		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methodCache = new Dictionary<Tuple<Type, string>, MethodInfo>();
		/// <summary>Calls a message method by name (any visibility, inherited too), as the player does; logs what it throws.</summary>
		public static object Send(Component target, string method, object[] args)
		{
			Type type = target.GetType();
			Tuple<Type, string> key = Tuple.Create(type, method);
			MethodInfo m;
			if (!methodCache.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == method).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				methodCache[key] = m;
			}
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] callArgs = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				callArgs[i] = args != null && i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
			try
			{
				object result = m.Invoke(target, callArgs);
				if (result is System.Collections.IEnumerator && target is MonoBehaviour && (method == "Start" || method.StartsWith("On")))
					((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)result);
				return result;
			}
			catch (TargetInvocationException e) { ExceptionCount++; Debug.LogException(e.InnerException); return null; }
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			foreach (GameObject go in LiveObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.enabled && mb.awoken && !mb.destroyed) yield return mb;
					}
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			if (pendingScene != null) LoadPendingScene();
			foreach (MonoBehaviour mb in Running().ToList()) if (!mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start", null); }

			Time.frameCount++;
			// Every frame advances by the same FrameStep, so deltaTime is FrameStep times
			// timeScale, whereas Unity measures each frame's real duration.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.unscaledDeltaTime = FrameStep;
			Time.time += Time.deltaTime;
			Time.unscaledTime += FrameStep;
			Time.realtimeSinceStartup += FrameStep;

			// Unity caps how far one frame may advance with Time.maximumDeltaTime. This loop has
			// no cap and runs as many fixed steps as the elapsed time holds.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedTimeStep = true;
				foreach (MonoBehaviour mb in Running().Where(x => x.started).ToList()) if (!mb.destroyed) Send(mb, "FixedUpdate", null);
				if (FixedStepDone != null) FixedStepDone();
				Time.inFixedTimeStep = false;
				Resume(Phase.Fixed);
			}

			foreach (MonoBehaviour mb in Running().Where(x => x.started).ToList()) if (!mb.destroyed && mb.enabled) Send(mb, "Update", null);
			foreach (PendingInvoke inv in invokes.ToList())
			{
				if (inv.at > Time.time || !invokes.Contains(inv)) continue;
				if (inv.repeat >= 0) inv.at += Math.Max(inv.repeat, FrameStep); else invokes.Remove(inv);
				if (inv.owner != null && inv.owner.isActiveAndEnabled) Send(inv.owner, inv.method, null);
			}
			Resume(Phase.Update);
			foreach (MonoBehaviour mb in Running().Where(x => x.started).ToList()) if (!mb.destroyed && mb.enabled) Send(mb, "LateUpdate", null);
			Resume(Phase.EndOfFrame);

			foreach (PendingDestroy d in destroys.ToList())
				if (d.at <= Time.time + 1e-5f) { destroys.Remove(d); DestroyNow(d.target); }
			coroutines.RemoveAll(c => c.done);
		}

		static void Resume(Phase phase)
		{
			foreach (Coroutine c in coroutines.ToList()) if (c.Ready(phase)) c.Step(phase);
		}

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FrameStep - 1e-4f);
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Forgets every object, scene and timer: a fresh player (used between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			sceneBuilders.Clear(); sceneOrder.Clear(); pendingScene = null; pendingOperation = null; deferring = 0;
			activeScene = "";
			ExceptionCount = 0;
			Time.Reset();
			SceneManagement.SceneManager.ClearListeners();
		}
	}
}
