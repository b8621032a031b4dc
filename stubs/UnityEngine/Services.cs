// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, QualitySettings and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Time
	{
		internal static float dt, unscaledDt, now, realNow, scale = 1f;
		internal static int frames;

		/// <summary>Scaled frame time (0.02 during FixedUpdate and the physics step).</summary>
		public static float deltaTime => dt;
		public static float unscaledDeltaTime => unscaledDt;
		/// <summary>Scaled time since the start.</summary>
		public static float time => now;
		public static float realtimeSinceStartup => realNow;
		internal const float fixedDeltaTime = 0.02f;
		public static int frameCount => frames;
		public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

		internal static void Reset() { dt = unscaledDt = now = realNow = 0; scale = 1f; frames = 0; }
	}

	public enum KeyCode
	{
		Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		C = 99, D = 100, P = 112, X = 120,
	}

	public enum TouchPhase { Began, Moved, Stationary }

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	/// <summary>Fed by the host and the tests: what is held applies from the next Frame on.</summary>
	public class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		static Vector2[] heldTouches = new Vector2[0];
		static Touch[] touches = new Touch[0];

		/// <summary>Holds or releases a key.</summary>
		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld) held.Add(key); else held.Remove(key);
		}

		/// <summary>The fingers on the screen, in pixels (none = no touch).</summary>
		public static void SetTouches(params Vector2[] screenPositions) { heldTouches = screenPositions ?? new Vector2[0]; }

		internal static void NextFrame()
		{
			before = now;
			now = new HashSet<KeyCode>(held);
			var prev = touches;
			touches = heldTouches.Select((p, i) => new Touch
			{
				position = p,
				phase = i >= prev.Length ? TouchPhase.Began : prev[i].position == p ? TouchPhase.Stationary : TouchPhase.Moved,
			}).ToArray();
		}

		internal static void Reset()
		{
			held.Clear(); now = new HashSet<KeyCode>(); before = new HashSet<KeyCode>();
			heldTouches = new Vector2[0]; touches = new Touch[0];
		}

		public static bool GetKey(KeyCode key) => now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
		/// <summary>Any key held, or any finger down.</summary>
		public static bool anyKey => now.Count > 0 || touches.Length > 0;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
	}

	public class Screen
	{
		public static int width => 1280;
		public static int height => 720;
	}

	public class Application
	{
		/// <summary>Set by Quit(); the host ends when it sees it.</summary>
		public static bool quitRequested;
		/// <summary>Set by OpenURL().</summary>
		public static string lastOpenedURL;

		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

		/// <summary>$PERSISTENT_DATA_PATH, else "&lt;current dir&gt;/persistent"; created when missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static void Quit() { quitRequested = true; }

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Console.Error.WriteLine("OpenURL: " + url);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => Engine.LoadScene(levelName);
	}

	public class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public sealed class QualitySettings
	{
		public static void SetQualityLevel(int index) { }
	}

	public sealed class SystemInfo
	{
		public static string deviceUniqueIdentifier => "standin-" + Environment.MachineName.ToLowerInvariant();
	}
}
