// Stand-in for the Unity engine's platform services (the host program, not rebuilt): PlayerPrefs kept
// in a file under persistentDataPath, Application, Time, Input, audio, and the social platform types.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Only int values are kept, in a text file; a malformed line makes int.Parse throw on first
	/// use, where Unity's store also takes floats and strings.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.LastIndexOf('=');
							if (eq > 0)
								values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
						}
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out int v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public enum SystemLanguage { English }

	public static class Application
	{
		/// <summary>
		/// Always English in this stub, unlike Unity, which reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string persistentDataPath { get; internal set; } = ".";

		// Host member: set by Quit, read by the program that runs the frames.
		public static bool quitRequested { get; internal set; }

		/// <summary>
		/// Only prints the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[Application] open URL " + url); }

		/// <summary>
		/// Only prints and sets quitRequested; Unity ends the player.
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("[Application] quit");
			quitRequested = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, Escape }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Only prints the clip's name; Unity plays the sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("[AudioSource] play " + clip.name); }
	}

	// An orthographic UI camera: one screen point is one world unit, with the origin in the middle.
	public class Camera : Behaviour
	{
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, -1000f), new Vector3(0f, 0f, 1f));
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		public Vector2 offset;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		// Every enabled box collider of an active object that the ray passes through.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance)
		{
			var hits = new List<RaycastHit2D>();
			foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
			{
				Vector3 centre = box.transform.position + (Vector3)box.offset;
				// Tests the ray's x and y against an unscaled, unrotated box and ignores distance,
				// unlike Unity, which applies the transform's scale and rotation and limits hits
				// to that distance.
				if (box.enabled && Math.Abs(ray.origin.x - centre.x) <= box.size.x * 0.5f && Math.Abs(ray.origin.y - centre.y) <= box.size.y * 0.5f)
					hits.Add(new RaycastHit2D { collider = box });
			}
			return hits.ToArray();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
	}

	public interface IScore
	{
		string userID { get; }
		DateTime date { get; }
		long value { get; }
	}
}
