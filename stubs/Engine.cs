// Stand-in for the Unity engine: game objects, components, the message methods the engine calls by
// name, coroutines and a frame loop that the host program drives through Engine.Tick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		public virtual string name { get; set; }
		public int GetInstanceID() { return id; }
		/// <summary>
		/// This is true for any non-null reference. Unity's version is also false for destroyed
		/// objects, which this stub does not track.
		/// </summary>
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		/// <summary>
		/// This also searches inactive objects, while Unity by default returns only components on
		/// active ones.
		/// </summary>
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() where T : class
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field: changing it calls neither OnEnable nor OnDisable, as Unity does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(routine, this);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
		}
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		bool active = true;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.HierarchyChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Engine.behaviours.Add(mb);
				if (activeInHierarchy) Engine.Wake(mb);
			}
			return c;
		}

		internal IEnumerable<Component> Components { get { return components; } }

		public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
				foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return SelfAndDescendants().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return SelfAndDescendants().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}

		// Invokes the named method on every component, private ones and those of base classes
		// included; a method without parameters ignores the argument.
		public void SendMessage(string method, object arg = null)
		{
			// A method that no component has is skipped silently, where Unity's default logs an
			// error.
			foreach (Component c in components.ToList())
				Engine.Invoke(c, method, arg);
		}
	}

	public class Transform : Component
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentT; }
			// This keeps localPosition, whereas Unity's parent setter keeps the world position.
			set
			{
				bool was = gameObject.activeInHierarchy;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				if (was != gameObject.activeInHierarchy) Engine.HierarchyChanged(gameObject, !was);
			}
		}

		public Vector3 position
		{
			// This ignores rotation and scale, which Unity's world position takes into account.
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// This matches direct children by exact name only, while Unity's Find also takes
		/// slash-separated paths.
		/// </summary>
		public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
	}

	public sealed class Coroutine
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly MonoBehaviour owner;
		object waiting;
		float waitUntil;
		internal bool done;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner)
		{
			stack.Push(routine);
			this.owner = owner;
		}

		internal bool Ready()
		{
			if (waiting is WaitForSeconds) return Time.time >= waitUntil;
			if (waiting is Coroutine) return ((Coroutine)waiting).done;
			return true;
		}

		internal void Step()
		{
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					// As the engine does, an exception ends the coroutine and is logged.
					Debug.Log(e);
					break;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				waiting = top.Current;
				if (waiting is IEnumerator)
				{
					stack.Push((IEnumerator)waiting);
					continue;
				}
				if (waiting is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)waiting).seconds;
				return;
			}
			done = true;
			if (owner != null) owner.coroutines.Remove(this);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The frame loop and the calls the engine makes by name.</summary>
	public static class Engine
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		public static event Action<float> OnFrame;
		public static event Action OnReset;

		/// <summary>Forgets every object, coroutine and tween: a fresh start for the host.</summary>
		public static void Reset()
		{
			behaviours.Clear();
			Time.time = 0;
			Application.QuitRequested = false;
			if (OnReset != null) OnReset();
		}

		/// <summary>One frame: Start for new behaviours, Update, coroutines, then the tweens.</summary>
		public static void Tick(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				if (!mb.gameObject.activeInHierarchy || !mb.awoken) continue;
				// Start runs even for a behaviour whose enabled is false, which Unity skips until
				// it is enabled.
				if (!mb.started) { mb.started = true; Invoke(mb, "Start", null); }
			}
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, "Update", null);
			foreach (MonoBehaviour mb in behaviours.ToList())
				foreach (Coroutine c in mb.coroutines.ToList())
					if (!c.done && c.Ready()) c.Step();
			if (OnFrame != null) OnFrame(dt);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Invoke(mb, "Awake", null);
			}
			// OnEnable is called regardless of the enabled flag, unlike Unity.
			if (mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null);
		}

		internal static void HierarchyChanged(GameObject go, bool nowActive)
		{
			foreach (MonoBehaviour mb in go.Components.OfType<MonoBehaviour>().ToList())
			{
				if (nowActive) Wake(mb);
				else
				{
					mb.StopAllCoroutines();
					Invoke(mb, "OnDisable", null);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf) HierarchyChanged(child.gameObject, nowActive);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Invoke(object target, string method, object arg)
		{
			Type type = target.GetType();
			MethodInfo mi;
			if (!methods.TryGetValue((type, method), out mi))
			{
				for (Type t = type; t != null && mi == null; t = t.BaseType)
					mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
				methods[(type, method)] = mi;
			}
			if (mi == null) return;
			object[] args = mi.GetParameters().Length == 0 ? null : new object[] { arg };
			try { mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
		}
	}
}
