/*
 * Checks the main-scene menu and the reward flow by booting the game and clicking named buttons.
 * `MenuTests` covers the main buttons, the back-key quit prompt, level widgets, the locked endless
 * mode and the store, whose billing never pays. `RewardTests` reboots with a saved first-reward
 * date to walk the daily reward, the install gift and the scheduled notifications.
 */
using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void MainSceneButtonsOpenLevelsLockedModesAndSkins()
	{
		BootToMain();
		Do("click btnTime");
		Assert.Contains("title: Coming Soon", Do("show"));
		Do("click button");
		Assert.False(Scene.IsPopupOpen());

		Do("click btnEndless");
		Assert.Contains("title: Locked", Do("show"));
		Do("click btnClose");

		Do("click btnSkin");
		Assert.Equal("SkinScene", Scene.Current);
		Do("escape");
		Do("click btnLevels");
		Assert.Equal("LevelScene", Scene.Current);
		// Entering through btnLevels switches the game into level mode.
		Assert.True(GameData.IsLevelMode());
		Do("click btnBack");
		Assert.Equal("MainScene", Scene.Current);
	}

	[Fact]
	public void BackKeyAsksToQuitAndQuitsOnlyOnYes()
	{
		BootToMain();
		Do("escape");
		Assert.True(Scene.IsPopupOpen("ExitPopup"));
		Do("click btnClose");
		Assert.False(Application.QuitRequested);
		Do("escape");
		Do("click btnQuit");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void LevelWidgetsShowOpenClearedPerfectAndStarsAndPlayOnTap()
	{
		BootToMain();
		Data.levelData[0].record.Cleared = true;
		Data.levelData[0].record.IsPerfect = true;
		Data.levelData[0].record.Grade = 2;
		Do("click btnLevels");
		// Level 0 is set to cleared and perfect with 2 stars before the scene opens, so its widget
		// is gold with a crown.
		LevelWidget[] widgets = Scene.Top.GetComponentsInChildren<LevelWidget>();
		Assert.Equal(20, widgets.Length);
		Assert.Equal("circle_gold", widgets[0].circle.spriteName);
		Assert.True(widgets[0].crown.activeSelf);
		Assert.Equal(new[] { true, true, false }, widgets[0].stars.Select(s => s.transform.Find("star").gameObject.activeSelf));
		Assert.True(widgets[1].circle_cur.activeSelf);
		Assert.Equal("circle_disabled", widgets[2].circle.spriteName);

		// Widget numbers in `click` are one-based: widget 3 is locked and has no button, and
		// widget 2 plays `levelData[1]`.
		Assert.Contains("no such button", Do("click LevelWidget 3"));
		Do("click LevelWidget 2");
		Assert.Equal("PlayScene", Scene.Current);
		Assert.Same(Data.levelData[1], GameData.CurrentLevel);
	}

	[Fact]
	public void LockedPopupUnlocksEndlessForFiveHundredCoinsOrOpensTheStore()
	{
		BootToMain(300);
		Do("click btnEndless");
		Do("click button");
		Assert.True(Scene.IsPopupOpen("StorePopup"));
		// At 300 coins the 500-coin unlock opens the store instead and takes nothing.
		Assert.Equal(300, Coins);
		Assert.False(Data.gameData.record.isPurchasedInfiniteMode);
		Do("click btnClose");

		Wallet.Gain("coin", 300);
		Do("click button");
		Assert.False(Scene.IsPopupOpen());
		// After gaining another 300, the balance is 600; the unlock leaves 600 − 500 = 100.
		Assert.Equal(100, Coins);
		Assert.True(Data.gameData.record.isPurchasedInfiniteMode);
	}

	[Fact]
	public void StoreGoesToBillingWhichAnswersUnpaid()
	{
		BootToMain(50);
		Scene.ShowPopup("StorePopup");
		// Each product goes through billing and must release the scene lock afterwards; no coins
		// or ad-free item arrive, and ads keep running.
		foreach (string item in new[] { "coin300", "coin1000", "coin2100", "coin4500", "coin10000", "adfree" })
		{
			Do("click " + item);
			Assert.False(Scene.IsLocked);
		}
		Assert.Equal(50, Coins);
		Assert.Equal(0, Wallet.GetItemCount("adfree"));
		Assert.True(Context.AdManager.IsRunning);

		Do("click restore");
		Assert.Equal(1, PlayerPrefs.GetInt("PriveLioPlatform.UncleBill.Restored"));
		Assert.False(Scene.IsLocked);
	}
}

public class RewardTests : GameTest
{
	/// <summary>
	/// The first boot saves the finished rule tutorial so the second boot reaches the main scene. A
	/// negative day leaves FIRST_REWARD unset; otherwise the first reward date is moved back by
	/// that many days.
	/// </summary>
	void BootWithRewardDay(int day)
	{
		Boot();
		Data.gameData.record.isClearTutorialRule = true;
		Data.gameData.SaveContext();
		if (day >= 0)
			PlayerPrefs.SetString("FIRST_REWARD", DateTime.Now.AddDays(-day).ToString("yyyy/MM/dd"));
		PlayerPrefs.Save();
		Boot();
	}

	[Fact]
	public void DailyRewardOnDayOnePaysAHundredOnceADay()
	{
		BootWithRewardDay(-1);
		Assert.True(Scene.IsPopupOpen("DailyRewardPopup"));
		// On a first run the reward date is written as today.
		Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), PlayerPrefs.GetString("FIRST_REWARD"));
		Assert.DoesNotContain("btnOK", Do("show"));
		Wait(4);
		Do("click btnOK");
		Wait(1.5f);
		Assert.False(Scene.IsPopupOpen());
		Assert.Equal(100, Coins);

		Boot();
		Assert.False(Scene.IsPopupOpen("DailyRewardPopup"));
	}

	[Fact]
	public void DailyRewardPaysByDayAndDayTwoGivesAFreeSkin()
	{
		BootWithRewardDay(3);
		Wait(4);
		Do("click btnOK");
		Wait(1.5f);
		Assert.Equal(400, Coins);

		BootWithRewardDay(1);
		Wait(4);
		Do("click btnOK");
		Assert.Equal("SkinScene", Scene.Current);
		Assert.Contains("button: FREE", Do("show"));
		// The free skin here is button 5, that is `skinData[4]`, and buying it raises the count to
		// 2/20 without spending coins.
		Assert.Contains("skinCount: 2/20\n", Do("click button 5"));
		Assert.True(Data.skinData[4].record.IsPurchased);
		Assert.Equal(400, Coins);
		Assert.DoesNotContain("button: FREE", Do("show"));
	}

	[Fact]
	public void GiftTwelveHoursAfterInstallUnlocksSkinSixteen()
	{
		BootWithRewardDay(0);
		Wait(4);
		Do("click btnOK");
		Wait(1.5f);
		Assert.False(Scene.IsPopupOpen("GiftPopup"));

		// Moving the install time 13 hours back passes the 12-hour gift mark.
		PlayerPrefs.SetString("Profile.InstallTime", DateTime.Now.AddHours(-13).ToString("o"));
		PlayerPrefs.Save();
		Boot();
		Assert.True(Scene.IsPopupOpen("GiftPopup"));
		Do("click button");
		Assert.True(Data.skinData[15].record.IsPurchased);
		Assert.Equal("SkinScene", Scene.Current);

		Boot();
		Assert.False(Scene.IsPopupOpen("GiftPopup"));
	}

	[Fact]
	public void NotificationsForTheGiftTheWeekAndEveryDay()
	{
		BootWithRewardDay(-1);
		Alarm.Entry gift = Alarm.Scheduled.Single(a => a.id == "GiftNoti");
		// Times are compared in short "g" format, so differences below a minute are ignored.
		Assert.Equal(Profile.InstallTime.AddHours(12).ToString("g"), gift.time.ToString("g"));
		Alarm.Entry week = Alarm.Scheduled.Single(a => a.id == "7RewardNoti");
		Assert.Contains("Only 7 days left", week.content);
		Assert.Equal(DateTime.Now.AddDays(1).Date, week.time.Date);
	}
}
