// Stand-in for the Unity engine: Time, Debug, Application, Screen, Cursor, QualitySettings, RenderSettings, Input,
// PlayerPrefs (kept in a file) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup, fixedTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount;
		public static bool inFixedTimeStep;
		internal static float levelLoadTime;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = levelLoadTime = 0; frameCount = 0; timeScale = 1; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, WebGLPlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>Set by Quit; the host stops its frame loop when it sees it.</summary>
		public static bool quitRequested;
		public static void Quit() { quitRequested = true; }
		/// <summary>
		/// Only logs the address through Debug.Log, while Unity's Application.OpenURL hands it to
		/// the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public enum CursorLockMode { None, Locked, Confined }
	public enum CursorMode { Auto, ForceSoftware }
	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
		public static Texture2D texture;
		/// <summary>
		/// Only the texture is kept. The hotspot and mode are ignored here, while Unity uses them
		/// to place and draw the cursor.
		/// </summary>
		public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode) { texture = tex; }
	}

	public static class QualitySettings
	{
		static int level = 1;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight = Color.white;
		public static float ambientIntensity = 1f;
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, Tab = 9 }

	/// <summary>Input state that the host sets (its typed commands are the player's hands).</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, int> pressedFrame = new Dictionary<string, int>();
		static readonly Dictionary<string, int> releasedFrame = new Dictionary<string, int>();
		public static Vector3 mousePosition;

		/// <summary>Holds (1) or releases (0) a button, axis or key by name; an axis takes any value from -1 to 1.</summary>
		public static void Set(string name, float value)
		{
			float old = GetAxisRaw(name);
			axes[name] = value;
			if (old == 0 && value != 0) pressedFrame[name] = Time.frameCount + 1;
			if (old != 0 && value == 0) releasedFrame[name] = Time.frameCount + 1;
		}
		public static void ResetAll() { axes.Clear(); pressedFrame.Clear(); releasedFrame.Clear(); }
		/// <summary>
		/// Returns the raw value with no smoothing. Unity's GetAxis eases toward the input by the
		/// axis's sensitivity and gravity, so the two differ while a key is being pressed or
		/// released.
		/// </summary>
		public static float GetAxis(string name) { return GetAxisRaw(name); }
		/// <summary>
		/// An unknown name reads as 0 here, while Unity throws an ArgumentException for an axis
		/// that is not set up in its input settings.
		/// </summary>
		public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static bool GetButton(string name) { return GetAxisRaw(name) != 0; }
		public static bool GetButtonDown(string name) { int f; return pressedFrame.TryGetValue(name, out f) && f == Time.frameCount; }
		public static bool GetButtonUp(string name) { int f; return releasedFrame.TryGetValue(name, out f) && f == Time.frameCount; }
		public static bool GetKey(KeyCode key) { return GetButton(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
		public static bool GetMouseButton(int button) { return GetButton("Mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return GetButtonDown("Mouse" + button); }
	}

	/// <summary>Preferences kept in an XML file: UNITY_PLAYERPREFS names it, else playerprefs.xml in the working folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		public static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.xml"); }
		}
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (XElement e in XDocument.Load(FilePath).Root.Elements("pref"))
						values[(string)e.Attribute("key")] = e.Value;
				return values;
			}
		}
		/// <summary>Forgets what was read, so the next read comes from the file again (a restart of the player).</summary>
		public static void Reload() { values = null; }
		public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(GetString(key, null), out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Only this call writes the file, so values set and never saved are lost. Unity also
		/// writes PlayerPrefs when the application quits.
		/// </summary>
		public static void Save()
		{
			XElement root = new XElement("prefs");
			foreach (KeyValuePair<string, string> kv in Values) root.Add(new XElement("pref", new XAttribute("key", kv.Key), kv.Value));
			new XDocument(root).Save(FilePath);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	public sealed class TextAreaAttribute : PropertyAttribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
		public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
