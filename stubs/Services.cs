// Plain stand-ins for the services that are not rebuilt: billing (always unpaid), ads, the platform
// flags, notifications (kept in a list and logged), terms, sound (kept in a list) and analytics (log lines).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriveLio
{
	/// <summary>Billing stand-in: no purchase is ever paid, restore finds nothing.</summary>
	public class UncleBill
	{
		readonly List<ShopItem> items = new List<ShopItem>();

		public UncleBill()
		{
			foreach (int coins in new[] { 300, 1000, 2100, 4500, 10000 })
				items.Add(Item(coins + "coins", true, "coin", coins));
			items.Add(Item("adfree", false, "adfree", 1));
		}

		static ShopItem Item(string id, bool consumable, string reward, int count)
		{
			return new ShopItem { name = id, consumable = consumable, rewards = new[] { new ShopItem.Package { itemId = reward, count = count } } };
		}

		/// <summary>True once the ad removal is owned.</summary>
		public bool IsRich { get { return Wallet.GetItemCount("adfree") > 0; } }

		public void AskForBuy(string priceId, bool consumable, Action<bool> callback)
		{
			Debug.Log("billing: " + priceId + " not paid");
			callback(false);
		}

		public void RestoreAllPurchases(Action<List<string>> callback) { callback(new List<string>()); }

		public ShopItem GetShopItemByID(string id) { return items.FirstOrDefault(i => i.name == id); }
		public ShopItem GetShopItemByPriceID(string priceId) { return items.FirstOrDefault(i => i.GetPriceID() == priceId); }
	}

	public static class Store
	{
		public static readonly UncleBill UncleBill = Context.UncleBill;
	}

	/// <summary>Ads stand-in: remembers whether ads run and logs it.</summary>
	public class AdManager
	{
		public bool IsRunning { get; private set; }
		public int SkipSeconds { get; private set; }
		public void Run() { IsRunning = true; Debug.Log("ads: started"); }
		public void Stop() { IsRunning = false; Debug.Log("ads: stopped"); }
		public void SkipInterstitial(int seconds) { SkipSeconds = seconds; }
	}

	public class BMPlatform
	{
		public bool isFirstRun;
	}

	public static class Context
	{
		public static readonly UncleBill UncleBill = new UncleBill();
		public static readonly AdManager AdManager = new AdManager();
		public static readonly BMPlatform BMPlatform = new BMPlatform();
	}

	/// <summary>Notifications stand-in: keeps the scheduled list and logs each change.</summary>
	public static class Alarm
	{
		public class Entry
		{
			public string id, title, content;
			public DateTime time;
		}

		public static readonly List<Entry> Scheduled = new List<Entry>();

		static Alarm() { Engine.OnReset += Scheduled.Clear; }

		public static void Register(string id, string title, string content, DateTime time, bool repeat)
		{
			Scheduled.Add(new Entry { id = id, title = title, content = content, time = time });
			Debug.Log(string.Format("alarm: {0} at {1:yyyy-MM-dd HH:mm} \"{2} {3}\"", id, time, title, content));
		}

		public static void Unregister(string id)
		{
			Debug.Log("alarm: cleared " + id);
			Scheduled.RemoveAll(e => e.id == id);
		}

		public static void AllUnregister()
		{
			Debug.Log("alarm: cleared all (" + string.Join(", ", Scheduled.Select(e => e.id)) + ")");
			Scheduled.Clear();
		}
	}
}

/// <summary>Terms stand-in: the prompt is only logged.</summary>
public static class BMTerms
{
	public static bool Shown { get; private set; }
	public static bool IsTermsAgree() { return PlayerPrefs.GetInt("BMTerms.Agreed", 0) > 0; }
	public static void ShowTerms() { Shown = true; Debug.Log("terms: shown"); }
}

public static class BannerAnchor
{
	public static bool BannerActive = true;

	static BannerAnchor() { Engine.OnReset += () => BannerActive = true; }
}

/// <summary>Sound stand-in: keeps what plays; the two switches are kept in PlayerPrefs.</summary>
public static class BMSoundHelper
{
	public static readonly List<string> Played = new List<string>();
	static readonly HashSet<string> playing = new HashSet<string>();

	static BMSoundHelper() { Engine.OnReset += () => { Played.Clear(); playing.Clear(); }; }

	public static bool EnableSFX
	{
		get { return PlayerPrefs.GetInt("BMSoundHelper.SFX", 1) > 0; }
		set { PlayerPrefs.SetInt("BMSoundHelper.SFX", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt("BMSoundHelper.BGM", 1) > 0; }
		set { PlayerPrefs.SetInt("BMSoundHelper.BGM", value ? 1 : 0); PlayerPrefs.Save(); if (!value) playing.Clear(); }
	}

	public static void Play(string name, bool loop = false, float volume = 1f)
	{
		if (!EnableSFX) return;
		Played.Add(name);
		if (loop) playing.Add(name);
	}

	public static void PlayBGM(string name, float fade, bool loop, bool restart)
	{
		if (EnableBGM) playing.Add(name);
	}

	public static bool IsPlaying(string name) { return playing.Contains(name); }
	public static void Stop(string name) { playing.Remove(name); }
}

/// <summary>Analytics stand-in: each event is a log line.</summary>
public static class DWATTHelper
{
	public static void logEvent(string name, params object[] args) { Debug.Log("analytics: " + name + " " + string.Join(" ", args)); }
	public static void startStageEvent(string name) { Debug.Log("analytics: start " + name); }
	public static void endStageEvent(bool success, int grade) { Debug.Log("analytics: end " + success + " " + grade); }
}
