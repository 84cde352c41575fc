// Stand-in for the Unity engine: Resources (prefabs the host registers, text assets read from the Resources folder,
// blank placeholder art), TextAsset, LayerMask and the scene manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
		/// <summary>The folder text assets are read from: UNITY_RESOURCES, else Resources beside the program.</summary>
		public static string Folder
		{
			get { return Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}
		/// <summary>Registers an asset (a prefab built with Engine.BuildPrefab, or any object) under its path.</summary>
		public static void Register(string path, Object asset) { registered[path] = asset; }
		public static void ClearRegistered() { registered.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (registered.TryGetValue(path, out o) && type.IsInstanceOfType(o)) return o;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string ext in new[] { ".xml", ".txt", ".tmx", ".json", ".bytes" })
				{
					string file = Path.Combine(Folder, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				}
			}
			// Any sprite, texture or audio path gives a cached blank placeholder here, where Unity
			// returns null for a path with no asset.
			if (typeof(Sprite) == type || typeof(Texture2D) == type || typeof(AudioClip) == type || typeof(Texture) == type)
				return Placeholder(path, type);
			return null;
		}
		static Object Placeholder(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (!placeholders.TryGetValue(key, out o))
			{
				string n = Path.GetFileName(path);
				if (type == typeof(Sprite)) o = new Sprite(new Texture2D(32, 32) { name = n }) { name = n };
				else if (type == typeof(AudioClip)) o = new AudioClip { name = n };
				else o = new Texture2D(32, 32) { name = n };
				placeholders[key] = o;
			}
			return o;
		}
		/// <summary>A sliced sheet: registered sprites under the path, else 256 blank sprites named texture_index.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			T[] found = registered.Where(kv => kv.Key == path || kv.Key.StartsWith(path + "/")).Select(kv => kv.Value).OfType<T>().ToArray();
			// With nothing registered, a sprite sheet becomes 256 blank sprites; Unity returns an
			// empty array when no asset lies at the path.
			if (found.Length > 0 || typeof(T) != typeof(Sprite)) return found;
			string key = "Sheet:" + path;
			Object o;
			if (!placeholders.TryGetValue(key, out o))
			{
				string n = Path.GetFileName(path);
				Texture2D tex = new Texture2D(512, 512) { name = n };
				o = new SpriteSheet { sprites = Enumerable.Range(0, 256).Select(i => new Sprite(tex) { name = n + "_" + i }).ToArray() };
				placeholders[key] = o;
			}
			return ((SpriteSheet)o).sprites.Cast<T>().ToArray();
		}
		class SpriteSheet : Object { public Sprite[] sprites; }
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>Layer names as the project's settings would list them; the host adds the game's own.</summary>
		public static void DefineLayer(int index, string name) { while (names.Count <= index) names.Add(""); names[index] = name; }
		public static int NameToLayer(string name) { return names.IndexOf(name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Count ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get { return Engine.SceneIndex(name); } }
		public bool IsValid() { return !string.IsNullOrEmpty(name); }
	}
	public static class SceneManager
	{
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static void RaiseSceneLoaded(string name)
		{
			if (sceneLoaded == null) return;
			foreach (Events.UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
			{
				// Every handler gets LoadSceneMode.Single, even for an additive load.
				try { handler(new Scene { name = name }, LoadSceneMode.Single); }
				catch (Exception e) { Engine.ExceptionCount++; Debug.LogException(e); }
			}
		}
		internal static void ClearListeners() { sceneLoaded = null; }
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(Engine.SceneName(sceneBuildIndex)); }
		/// <summary>
		/// The mode is ignored: an additive load replaces the scene here, while Unity keeps the
		/// loaded scenes and adds the new one.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestScene(Engine.SceneName(sceneBuildIndex)); }
	}
}
