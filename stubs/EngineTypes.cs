// Stand-in for the Unity engine: value types, settings, time, random numbers, resources and the
// plain components (camera, renderer, collider, animator, particles) that the game touches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		Vector3 min, max;
		public Bounds(Vector3 center, Vector3 size)
		{
			min = center - size * 0.5f;
			max = center + size * 0.5f;
		}
		public Vector3 size { get { return max - min; } }
		public void Encapsulate(Bounds b)
		{
			min = new Vector3(Math.Min(min.x, b.min.x), Math.Min(min.y, b.min.y), Math.Min(min.z, b.min.z));
			max = new Vector3(Math.Max(max.x, b.max.x), Math.Max(max.y, b.max.y), Math.Max(max.z, b.max.z));
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

	public class Renderer : Component
	{
		public Vector3 size = Vector3.one;
		/// <summary>
		/// This is a box of the fixed size field at the transform's position, not measured from a
		/// mesh as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }

	public class Animator : Behaviour
	{
		public string state = "idle";
		public void Play(string stateName) { state = stateName; }
	}

	public class ParticleSystem : Component
	{
		public int playCount;
		public void Play() { playCount++; }
	}

	public class Camera : Behaviour
	{
		static Camera main_;
		/// <summary>
		/// This is a fixed ratio, not taken from the screen as in Unity.
		/// </summary>
		public float aspect = 9f / 16f;
		public static Camera main
		{
			// This creates a camera on first use; Unity returns the first enabled camera tagged
			// MainCamera, or null.
			get { return main_ ?? (main_ = new GameObject("Main Camera").AddComponent<Camera>()); }
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/NAME.bytes from the program's folder.</summary>
		public static T Load<T>(string path) where T : TextAsset, new()
		{
			// This reads loose files from disk, where Unity loads assets built into Resources
			// folders.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
			if (!File.Exists(file)) return null;
			return new T { name = path, bytes = File.ReadAllBytes(file) };
		}
	}

	/// <summary>Kept in memory, written to a file on Save and read when the file is set.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		public static string FilePath
		{
			get { return file; }
			set
			{
				file = value;
				values = value != null && File.Exists(value)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(value))
					: new Dictionary<string, string>();
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v;
			return values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void Save()
		{
			// With no FilePath set nothing is written, unlike Unity, which always persists prefs.
			if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	public static class Mathf
	{
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class Screen
	{
		public static bool fullScreen { get; set; }
	}

	public enum SystemLanguage { English, Korean }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static SystemLanguage systemLanguage
		{
			// This reads the LANG variable and gives only two languages, not the device setting as
			// in Unity.
			get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ko") ? SystemLanguage.Korean : SystemLanguage.English; }
		}
		/// <summary>Set by Quit; the host program ends when it sees it.</summary>
		public static bool QuitRequested { get; internal set; }
		public static void Quit() { QuitRequested = true; }
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() { }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Named by two scripts' usings; scenes are switched by PriveLio.Scene here.</summary>
	public static class SceneManager { }
}

namespace UnityEngine.UI
{
	/// <summary>Named by one script's usings; the game draws its UI with 2D Toolkit.</summary>
	public class Text : Behaviour { }
}
