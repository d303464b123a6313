// Stand-in for Unity's engine: Time, Random, Application, Resources, Debug, PlayerPrefs.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Time
	{
		// Every frame lasts 1/30 s, so runs repeat exactly.
		public static float deltaTime { get { return (float)EngineHost.FrameSeconds; } }

		public static float time { get { return (float)EngineHost.now; } }
	}

	public sealed class Random
	{
		private static System.Random rng = new System.Random(0);

		internal static void Seed(int seed)
		{
			rng = new System.Random(seed);
		}

		// min inclusive, max exclusive
		public static int Range(int min, int max)
		{
			return max > min ? rng.Next(min, max) : min;
		}

		public static float Range(float min, float max)
		{
			return min + (float)rng.NextDouble() * (max - min);
		}
	}

	public sealed class Application
	{
		internal static string level = "";

		public static string loadedLevelName { get { return level; } }

		// At the end of the frame the objects not kept by DontDestroyOnLoad are destroyed and the host
		// is asked to build the level.
		public static void LoadLevel(string name)
		{
			EngineHost.levelToLoad = name;
		}

		public static void OpenURL(string url)
		{
			EngineHost.OpenedUrls.Add(url);
			Debug.Log("OpenURL " + url);
		}
	}

	// Load gives what the host registered under the path; a sprite or texture that is not registered is a
	// blank placeholder named after the path.
	public sealed class Resources
	{
		private static readonly Dictionary<string, Sprite> blanks = new Dictionary<string, Sprite>();

		public static Object Load(string path)
		{
			return EngineHost.Registered(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			Object o = EngineHost.Registered(path);
			if (o == null && typeof(T) == typeof(Sprite)) o = Blank(path);
			if (o == null && typeof(T) == typeof(Texture2D)) o = Blank(path).texture;
			return o as T;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		private static Sprite Blank(string path)
		{
			Sprite s;
			if (!blanks.TryGetValue(path, out s))
			{
				Texture2D tex = new Texture2D(4, 4, TextureFormat.RGB24, false);
				tex.name = path;
				s = Sprite.Create(tex, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 4f);
				s.name = path;
				blanks[path] = s;
			}
			return s;
		}
	}

	public sealed class Debug
	{
		public static void Log(object message)
		{
			EngineHost.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			EngineHost.Log("Error: " + (message == null ? "Null" : message.ToString()));
		}
	}

	// Kept in memory for the run.
	public sealed class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetInt(string key, int value)
		{
			prefs[key] = value;
		}

		public static string GetString(string key)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is string s ? s : "";
		}

		public static void SetString(string key, string value)
		{
			prefs[key] = value;
		}

		public static bool HasKey(string key)
		{
			return prefs.ContainsKey(key);
		}
	}
}
