// Stand-in for the Unity engine's player loop (the host program, not rebuilt): the few host members
// that the example and the tests use to start a scene, run frames with a fixed simulated time step,
// deliver touches and keys, and send OnApplicationPause.
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class UnityHost
	{
		public const float frameTime = 1f / 30f;

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public string method;
			public float wakeTime;
			public int wakeFrame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static int frameCount;

		// Ends the running scene, as a new start of the program would: every object is destroyed,
		// and PlayerPrefs are read again from the data folder, which Unity always makes.
		public static void Reset(string dataPath)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			Input.touches.Clear();
			Input.keysUp.Clear();
			Time.time = 0f;
			frameCount = 0;
			Application.persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);
			Application.quitRequested = false;
			PlayerPrefs.Reload();
		}

		// Unity writes PlayerPrefs when the player quits.
		public static void Shutdown()
		{
			PlayerPrefs.Save();
		}

		public static void Frame()
		{
			frameCount++;
			Time.deltaTime = frameTime;
			Time.time += frameTime;
			var live = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour b)
							live.Add(b);
			foreach (Behaviour b in live)
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					b.Call("Start");
				}
			foreach (Behaviour b in live)
				if (b.started && b.isActiveAndEnabled)
					b.Call("Update");
			foreach (Routine r in routines.ToArray())
				if (frameCount >= r.wakeFrame && Time.time + 0.0001f >= r.wakeTime)
				{
					routines.Remove(r);
					if (r.method != null)
					{
						if (!r.owner.destroyed)
							r.owner.Call(r.method);
					}
					else if (r.owner.isActiveAndEnabled)
						Resume(r);
				}
			Input.touches.Clear();
			Input.keysUp.Clear();
		}

		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - 0.0001f; t += frameTime)
				Frame();
		}

		public static void Touch(TouchPhase phase, Vector2 position)
		{
			Input.touches.Add(new Touch { phase = phase, position = position });
			Frame();
		}

		public static void KeyUp(KeyCode key)
		{
			Input.keysUp.Add(key);
			Frame();
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					go.SendMessage("OnApplicationPause", paused);
		}

		// Runs a coroutine up to its next yield: a WaitForSeconds wakes it after that simulated time,
		// anything else on the next frame.
		internal static void Resume(Routine r)
		{
			if (!r.steps.MoveNext())
				return;
			var wait = r.steps.Current as WaitForSeconds;
			r.wakeTime = Time.time + (wait == null ? 0f : wait.seconds);
			r.wakeFrame = frameCount + 1;
			routines.Add(r);
		}

		internal static void Schedule(MonoBehaviour owner, string method, float delay)
		{
			routines.Add(new Routine { owner = owner, method = method, wakeTime = Time.time + delay, wakeFrame = frameCount + 1 });
		}
	}
}
