// Replacement for the maker's own framework (PriveLio, BM*): scene and popup switching, object pools,
// the wallet, coroutines outside a scene, asserts and the GameObject fade helpers, written from the
// game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

namespace PriveLio
{
	public interface IGameScene
	{
		void DoDataExchange();
		void OnEnterScene(object param);
		void OnLeaveScene();
	}

	public interface IPopupWnd
	{
		void DoDataExchange();
		void OnEnterPopup(object param);
		void OnLeavePopup();
	}

	public interface IAnimationHandler
	{
		IEnumerator CoShowAnimation();
		IEnumerator CoHideAnimation();
	}

	/// <summary>Shows its object by scaling it up from zero and hides it by scaling it down.</summary>
	public class PopupAnimation : MonoBehaviour, IAnimationHandler
	{
		public float duration = 0.3f;

		public IEnumerator CoShowAnimation()
		{
			transform.localScale = Vector3.zero;
			HOTween.To(transform, duration, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
			yield return new WaitForSeconds(duration);
		}

		public IEnumerator CoHideAnimation()
		{
			HOTween.To(transform, duration, new TweenParms().Prop("localScale", Vector3.zero));
			yield return new WaitForSeconds(duration);
		}
	}

	/// <summary>
	/// Scenes and popups are objects built once by the builder registered under their name and kept;
	/// popups stack, and a queued popup waits until none is open.
	/// </summary>
	public static class Scene
	{
		class Entry
		{
			public string name;
			public object param;
			public Action<object> callback;
		}

		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
		static readonly List<Entry> popups = new List<Entry>();
		static readonly Queue<Entry> queue = new Queue<Entry>();
		static int closing;
		static Entry change;

		public static bool EnableAndroidEscapeEvent;
		public static string Current { get; private set; }
		public static string LockMessage { get; private set; }
		public static bool IsLocked { get { return LockMessage != null; } }
		public static bool IsPopupClosing { get { return closing > 0; } }
		public static IEnumerable<string> Popups { get { return popups.Select(p => p.name); } }
		/// <summary>The top popup's object, else the scene's.</summary>
		public static GameObject Top { get { return popups.Count > 0 ? Get(popups[popups.Count - 1].name) : (Current == null ? null : Get(Current)); } }

		static Scene()
		{
			Engine.OnReset += () =>
			{
				objects.Clear();
				popups.Clear();
				queue.Clear();
				Current = null;
				LockMessage = null;
				closing = 0;
				change = null;
			};
			Engine.OnFrame += dt => ApplyChange();
		}

		public static void Register(string name, Func<GameObject> builder) { builders[name] = builder; }

		public static GameObject Get(string name)
		{
			GameObject go;
			if (!objects.TryGetValue(name, out go))
			{
				go = builders[name]();
				go.SetActive(false);
				objects[name] = go;
			}
			return go;
		}

		/// <summary>As a scene switch in the engine, the change takes effect at the end of the frame,
		/// after the calling code has returned.</summary>
		public static void ChangeTo(string name, object param = null)
		{
			change = new Entry { name = name, param = param };
		}

		static void ApplyChange()
		{
			if (change == null) return;
			string name = change.name;
			object param = change.param;
			change = null;
			if (Current != null)
			{
				GameObject old = Get(Current);
				IGameScene leaving = old.GetComponent(typeof(IGameScene)) as IGameScene;
				if (leaving != null) leaving.OnLeaveScene();
				old.SetActive(false);
			}
			Current = name;
			GameObject go = Get(name);
			go.SetActive(true);
			IGameScene scene = go.GetComponent(typeof(IGameScene)) as IGameScene;
			if (scene != null) scene.OnEnterScene(param);
		}

		public static void ShowPopup(string name, object param = null, Action<object> callback = null)
		{
			popups.RemoveAll(p => p.name == name);
			popups.Add(new Entry { name = name, param = param, callback = callback });
			GameObject go = Get(name);
			go.SetActive(true);
			IPopupWnd wnd = go.GetComponent(typeof(IPopupWnd)) as IPopupWnd;
			if (wnd != null) wnd.OnEnterPopup(param);
		}

		public static void QueuePopup(string name, object param, Action<object> callback)
		{
			if (IsPopupOpen()) queue.Enqueue(new Entry { name = name, param = param, callback = callback });
			else ShowPopup(name, param, callback);
		}

		public static void ClosePopup(string name, object result = null)
		{
			Entry entry = popups.LastOrDefault(p => p.name == name);
			if (entry == null) return;
			closing++;
			try
			{
				GameObject go = Get(name);
				IPopupWnd wnd = go.GetComponent(typeof(IPopupWnd)) as IPopupWnd;
				if (wnd != null) wnd.OnLeavePopup();
				go.SetActive(false);
				popups.Remove(entry);
				if (entry.callback != null) entry.callback(result);
			}
			finally { closing--; }
			if (popups.Count == 0 && queue.Count > 0)
			{
				Entry next = queue.Dequeue();
				ShowPopup(next.name, next.param, next.callback);
			}
		}

		public static bool IsPopupOpen() { return popups.Count > 0; }
		public static bool IsPopupOpen(string name) { return popups.Any(p => p.name == name); }

		public static void Lock(string message) { LockMessage = message; }
		public static void Unlock() { LockMessage = null; }

		/// <summary>The Android back key: OnEscape to the top popup, else to the scene.</summary>
		public static void Escape()
		{
			if (EnableAndroidEscapeEvent && !IsLocked && Top != null) Top.SendMessage("OnEscape");
		}

		public static void SendMessage<T>(string method) where T : class
		{
			Component c = Current == null ? null : Get(Current).GetComponentInChildren<T>() as Component;
			if (c != null) Engine.Invoke(c, method, null);
		}
	}

	/// <summary>Runs coroutines for code that is not a behaviour.</summary>
	public static class TaskManager
	{
		class Runner : MonoBehaviour { }
		static Runner runner;

		static TaskManager() { Engine.OnReset += () => runner = null; }

		public static Coroutine StartCoroutine(IEnumerator routine)
		{
			if (runner == null) runner = new GameObject("TaskManager").AddComponent<Runner>();
			return runner.StartCoroutine(routine);
		}
	}

	public class InventoryItem
	{
		public string id;
		public int count;
	}

	public class ShopItem
	{
		public class Package
		{
			public string itemId;
			public int count;
		}

		public string name;
		public bool consumable;
		public Package[] rewards;
		public string GetPriceID() { return name; }
	}

	/// <summary>Item counts, kept in PlayerPrefs and written to its file on Save.</summary>
	public static class Wallet
	{
		public static Action<InventoryItem, int> itemChangedCallback;

		static Wallet() { Engine.OnReset += () => itemChangedCallback = null; }

		static string Key(string id) { return "Wallet." + id; }

		public static int GetItemCount(string id) { return PlayerPrefs.GetInt(Key(id), 0); }

		public static InventoryItem Get(string id)
		{
			return PlayerPrefs.HasKey(Key(id)) ? new InventoryItem { id = id, count = GetItemCount(id) } : null;
		}

		static void Set(string id, int count)
		{
			PlayerPrefs.SetInt(Key(id), count);
			if (itemChangedCallback != null) itemChangedCallback(new InventoryItem { id = id, count = count }, count);
		}

		public static void Gain(string id, int count) { Set(id, GetItemCount(id) + count); }

		public static void Gain(ShopItem item)
		{
			foreach (ShopItem.Package p in item.rewards) Gain(p.itemId, p.count);
		}

		public static bool Use(string id, int count, Action<bool> callback = null)
		{
			bool ok = GetItemCount(id) >= count;
			if (ok) Set(id, GetItemCount(id) - count);
			if (callback != null) callback(ok);
			return ok;
		}

		public static void Save() { PlayerPrefs.Save(); }
	}

	public static class Profile
	{
		/// <summary>Recorded by Platform.Init on the first run.</summary>
		public static DateTime InstallTime
		{
			get
			{
				string s = PlayerPrefs.GetString("Profile.InstallTime", "");
				return s == "" ? DateTime.Now : DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}

	public static class Platform
	{
		public static void Init()
		{
			Context.BMPlatform.isFirstRun = !PlayerPrefs.HasKey("Profile.InstallTime");
			if (Context.BMPlatform.isFirstRun)
			{
				PlayerPrefs.SetString("Profile.InstallTime", DateTime.Now.ToString("o"));
				PlayerPrefs.Save();
			}
		}
	}
}

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		public static void Assert(bool condition, string message = null)
		{
			if (!condition) Debug.Log("Assert failed: " + message);
		}
	}
}

namespace BMCommon
{
	public static class GameObjectExtensions
	{
		static void Fade(GameObject go, float duration, float alpha)
		{
			go.SetActive(true);
			foreach (tk2dBaseSprite s in go.GetComponentsInChildren<tk2dBaseSprite>())
			{
				HOTween.Complete(s);
				Color c = s.color;
				c.a = alpha;
				HOTween.To(s, duration, new TweenParms().Prop("color", c));
			}
		}

		public static void FadeIn(this GameObject go, float duration) { Fade(go, duration, 1f); }
		public static void FadeOut(this GameObject go, float duration) { Fade(go, duration, 0f); }

		public static void Popup(this GameObject go, float duration)
		{
			go.transform.localScale = Vector3.zero;
			HOTween.To(go.transform, duration, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		}
	}
}

namespace SBS
{
	public interface IScrollPage
	{
		void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
		void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
	}
}

/// <summary>A pooled object; Reset runs when it goes back to the pool.</summary>
public class BMRecycler : MonoBehaviour
{
	public virtual void Reset() { }
}

/// <summary>Builds objects from the prefab builders registered by name and reuses abandoned ones.</summary>
public static class BMPool
{
	static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
	static readonly Dictionary<GameObject, string> names = new Dictionary<GameObject, string>();
	static readonly List<GameObject> free = new List<GameObject>();

	static BMPool()
	{
		Engine.OnReset += () => { names.Clear(); free.Clear(); };
	}

	public static void Register(string name, Func<GameObject> builder) { prefabs[name] = builder; }

	public static GameObject GetItem(string name) { return GetItem<Transform>(name).gameObject; }

	public static T GetItem<T>(string name, Transform parent = null) where T : class
	{
		GameObject go = free.FirstOrDefault(g => names[g] == name);
		if (go != null) free.Remove(go);
		else
		{
			go = prefabs[name]();
			go.SetActive(false);
			names[go] = name;
		}
		go.transform.parent = parent;
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	public static void Abandon(GameObject go)
	{
		if (free.Contains(go)) return;
		foreach (BMRecycler r in go.GetComponentsInChildren<BMRecycler>()) r.Reset();
		go.SetActive(false);
		if (names.ContainsKey(go)) free.Add(go);
	}
}
