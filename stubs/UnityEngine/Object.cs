// Stand-in for the Unity engine (the host program, not rebuilt): objects, the hierarchy and components,
// with the lifecycle Unity runs on them (Awake, OnEnable/OnDisable, Start, Update, coroutines, Invoke,
// SendMessage). The frames themselves are run by UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static implicit operator bool(Object o) { return o != null; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in UnityHost.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c))
							return c;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			var found = new List<T>();
			foreach (GameObject go in UnityHost.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t)
							found.Add(t);
			return found.ToArray();
		}

		// Clones a GameObject with its children; fields of the clone's scripts that point inside the
		// original point at the clone's own objects. Awake/OnEnable run once the clone is built.
		public static T Instantiate<T>(T original) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			// The cast accepts only a GameObject: passing a component throws here, whereas Unity
			// clones the component's whole object and returns the copy of that component.
			GameObject clone = ((GameObject)(Object)original).CloneTree(null, map);
			clone.name = original.name + "(Clone)";
			foreach (Object copy in map.Values)
				if (copy is MonoBehaviour mb)
					mb.Remap(map);
			if (clone.activeInHierarchy)
				clone.Propagate(true);
			return (T)(Object)clone;
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			UnityHost.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			ActivationChanged(was);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b && activeInHierarchy)
				b.Activated();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		// Calls the named method, private ones too, on every script of this object.
		public void SendMessage(string methodName, object value = null)
		{
			// A method that no script has is skipped silently, whereas Unity's default SendMessage
			// logs an error when nothing receives it.
			foreach (Component c in components.ToArray())
				if (c is Behaviour b)
					b.Call(methodName, value);
		}

		internal void ActivationChanged(bool was)
		{
			if (activeInHierarchy != was)
				Propagate(!was);
		}

		// Awake and OnEnable (or OnDisable) on this object's scripts, then on its active children.
		internal void Propagate(bool nowActive)
		{
			foreach (Component c in components.ToArray())
				if (c is Behaviour b)
				{
					if (nowActive) b.Activated();
					else b.Deactivated();
				}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf)
					child.gameObject.Propagate(nowActive);
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(name) { tag = tag, active = active };
			map[this] = clone;
			map[transform] = clone.transform;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localScale = transform.localScale;
			clone.transform.Attach(parent);
			foreach (Component c in components)
				if (c != transform)
				{
					// MemberwiseClone copies every field and leaves lists and arrays shared with
					// the original. Unity's Instantiate copies only serialized fields, into new
					// lists and arrays, and gives non-serialized fields their initial values.
					var copy = (Component)c.ShallowCopy();
					copy.gameObject = clone;
					if (copy is Behaviour b)
						b.ResetLifecycle();
					clone.components.Add(copy);
					map[c] = copy;
				}
			foreach (Transform child in transform.children)
				child.gameObject.CloneTree(clone.transform, map);
			return clone;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		// World position: the parents' positions added (no rotation or scale here).
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				bool was = gameObject.activeInHierarchy;
				// Only the parent link changes, so localPosition is kept and the world position
				// moves with the new parent. Unity's parent setter instead keeps the world
				// position and adjusts localPosition.
				Attach(value);
				gameObject.ActivationChanged(was);
			}
		}

		internal void Attach(Transform newParent)
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
		}
	}

	public class Behaviour : Component
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		bool enabledState = true;
		internal bool awoken, started, onEnableCalled;

		public bool enabled
		{
			get { return enabledState; }
			set
			{
				enabledState = value;
				if (awoken && gameObject.activeInHierarchy)
				{
					if (value) Activated();
					else Deactivated();
				}
			}
		}

		public bool isActiveAndEnabled { get { return enabledState && !destroyed && gameObject.activeInHierarchy; } }

		internal void ResetLifecycle() { awoken = started = onEnableCalled = false; }

		internal void Activated()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			if (enabledState && !onEnableCalled && gameObject.activeInHierarchy)
			{
				onEnableCalled = true;
				Call("OnEnable");
			}
		}

		internal void Deactivated()
		{
			if (onEnableCalled)
			{
				onEnableCalled = false;
				Call("OnDisable");
			}
		}

		// Calls a method of this script by name, as Unity does for its messages: private ones too,
		// with the argument when the method takes one.
		internal bool Call(string method, object arg = null)
		{
			if (!methods.TryGetValue((GetType(), method), out MethodInfo m))
			{
				for (Type t = GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[(GetType(), method)] = m;
			}
			if (m == null)
				return false;
			try
			{
				m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine)
		{
			UnityHost.Resume(new UnityHost.Routine { owner = this, steps = routine });
		}

		public void Invoke(string methodName, float time)
		{
			UnityHost.Schedule(this, methodName, time);
		}

		internal void Remap(Dictionary<Object, Object> map)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object copy))
						f.SetValue(this, copy);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
