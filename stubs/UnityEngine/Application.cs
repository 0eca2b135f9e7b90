// Stand-in for the Unity engine (UnityEngine.dll): Application (an Android phone; persistentDataPath from the
// setting JFM_DATA), SystemInfo, Resources (blank placeholders by name, or what the host put there), Random (seeded
// by the setting JFM_SEED), Time (fixed frames of 1/30 s), Debug (to stderr), and AndroidJavaObject/AndroidJavaClass,
// which need a Java VM that this machine does not have: constructing one throws, as it does off Android.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor, Android }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("JFM_DATA");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string loadedLevelName { get { return Engine.levelName; } }
		public static int loadedLevel { get { return Engine.level; } }
		// loads at the end of the current frame
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void LoadLevel(int index) { Engine.pendingLevel = Host.Scenes[index]; }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// The address is only recorded in Host.Opened and printed. Unlike Unity, no browser or
		/// other app is opened.
		/// </summary>
		public static void OpenURL(string url) { Host.Opened.Add(url); Console.WriteLine("[OpenURL] " + url); }
		/// <summary>
		/// The script is recorded in Host.Opened and printed but never evaluated, whereas Unity
		/// hands it to the web page that hosts the player.
		/// </summary>
		public static void ExternalEval(string script) { Host.Opened.Add(script); Console.WriteLine("[ExternalEval] " + script); }
	}

	public static class SystemInfo
	{
		// stable per data folder, like a phone's id
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class Resources
	{
		internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();
		internal static void Add(string path, Object asset) { assets.Add(new KeyValuePair<string, Object>(path, asset)); }

		public static T Load<T>(string path) where T : Object
		{
			// A path with no stored asset of type T gives a blank object named after the text
			// after the last '/': a 64×64 texture or sprite, a one-second clip, or a material.
			// That object is stored for later calls. Any other type gives null. Unity instead
			// returns null for every missing resource.
			foreach (var kv in assets) if (kv.Key == path && kv.Value is T) return (T)kv.Value;
			T made = Blank<T>(path.Substring(path.LastIndexOf('/') + 1));
			if (made != null) Add(path, made);
			return made;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var r = new List<T>();
			foreach (var kv in assets)
				if ((kv.Key == path || path == "" || kv.Key.StartsWith(path + "/")) && kv.Value is T) r.Add((T)kv.Value);
			return r.ToArray();
		}

		static T Blank<T>(string name) where T : Object
		{
			Object o = null;
			if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture)) o = new Texture2D(64, 64);
			else if (typeof(T) == typeof(Sprite)) o = Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
			else if (typeof(T) == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false);
			else if (typeof(T) == typeof(Material)) o = new Material(name);
			if (o != null) o.name = name;
			return o as T;
		}
	}

	public static class Random
	{
		static System.Random rng = Make();
		static System.Random Make()
		{
			string s = Environment.GetEnvironmentVariable("JFM_SEED");
			int seed;
			return int.TryParse(s, out seed) ? new System.Random(seed) : new System.Random();
		}
		internal static void Reset() { rng = Make(); }
		public static int Range(int min, int max) { return max > min ? min + rng.Next(max - min) : min; }
		/// <summary>
		/// NextDouble stays below 1, so max itself is never returned, while Unity's float Range
		/// includes both ends.
		/// </summary>
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
	}

	public static class Time
	{
		public static float time { get { return Engine.inFixed ? Engine.fixedTime : Engine.time; } }
		public static float deltaTime { get { return Engine.inFixed ? Engine.FixedTime : Engine.FrameTime; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		/// <summary>
		/// The context object is ignored, whereas Unity uses it to point at that object from the
		/// console entry.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
			Host.Errors.Add(message == null ? "null" : message.ToString());
		}
		public static void LogException(Exception e)
		{
			Console.Error.WriteLine(e);
			Host.Errors.Add(e.GetType().Name + ": " + e.Message);
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw NoJava(className); }
		internal AndroidJavaObject() { }
		internal static Exception NoJava(string className) { return new NotSupportedException("No Java VM on this machine (not an Android device): cannot use " + className); }
		public void Call(string methodName, params object[] args) { throw NoJava(methodName); }
		public T Call<T>(string methodName, params object[] args) { throw NoJava(methodName); }
		public T GetStatic<T>(string fieldName) { throw NoJava(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw NoJava(className); }
	}
}
