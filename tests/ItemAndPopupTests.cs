/*
 * Plays level 0 from the main scene to check the in-game items and popups. It covers the bomb,
 * first bought through its popup and then charged straight from coins, and the pause and settings
 * popups with their switches. It also covers the tutorial and help screens and the booster help,
 * including whether play time stops and resumes around each.
 */
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class ItemAndPopupTests : GameTest
{
	static readonly string[] Tiles = { "1.1.2.2.3", "3.4.4.5.5", "1.1.2.2.3", "3.4.4.5.5" };

	[Fact]
	public void BombFirstThroughUseItemPopupThenChargedAtDoublePriceThenStore()
	{
		// With 300 coins the first bomb goes through UseItemPopup at 100, leaving 200. The second
		// is charged 200 at once with no popup, leaving 0. The third, with no coins, opens the
		// store. Each bomb adds 100 to the score after the wait.
		BootToMain(300);
		StartLevel(0);
		Layout(Tiles);

		Do("click item_bomb");
		Assert.True(Scene.IsPopupOpen("UseItemPopup"));
		Assert.Contains("txtCost: 100", Do("show"));
		Do("click btnBuy");
		Wait(1.5f);
		Assert.False(Scene.IsPopupOpen());
		Assert.Equal(200, Coins);
		Wait(3);
		Assert.Equal(100, GM.Score);
		Assert.Equal(1, PlayerPrefs.GetInt("WATCHED_BOMBHELP"));

		Do("click item_bomb");
		Assert.False(Scene.IsPopupOpen());
		Assert.Equal(0, Coins);
		// The local x of starMask falling during the wait shows that play time kept running while
		// the bomb went off.
		Transform mask = ((PlaySceneHandler)Scene.Get("PlayScene").GetComponent(typeof(PlaySceneHandler))).starMask.transform;
		float maskX = mask.localPosition.x;
		Wait(3);
		Assert.Equal(200, GM.Score);
		Assert.True(mask.localPosition.x < maskX);

		Do("click item_bomb");
		Assert.True(Scene.IsPopupOpen("StorePopup"));
	}

	[Fact]
	public void UseItemPopupWithTooFewCoinsOpensTheStoreAndSpendsNothing()
	{
		BootToMain();
		StartLevel(0);
		Do("click item_bomb");
		Do("click btnBuy");
		Assert.True(Scene.IsPopupOpen("StorePopup"));
		// Two closes are needed before no popup is open; afterwards time runs again and no coin
		// has been spent.
		Do("click btnClose");
		Do("click btnClose");
		Assert.False(Scene.IsPopupOpen());
		Assert.Equal(0, Coins);
		Assert.False(GM.IsStopTime);
	}

	[Fact]
	public void PauseStopsTimeResumesAndLeavesForTheLevels()
	{
		BootToMain();
		StartLevel(0);
		Do("click menuButton");
		Assert.True(GM.IsStopTime);
		float time = GM.PlayTime;
		Transform mask = ((PlaySceneHandler)Scene.Get("PlayScene").GetComponent(typeof(PlaySceneHandler))).starMask.transform;
		float maskX = mask.localPosition.x;
		Wait(1);
		// While paused, both PlayTime and the mask position stay as they were through a one-second
		// wait.
		Assert.Equal((time, maskX), (GM.PlayTime, mask.localPosition.x));
		Do("click btnResume");
		Wait(1);
		Assert.True(mask.localPosition.x < maskX);
		Assert.False(GM.IsStopTime);

		// Escape opens the popup offering Levels, and its btnLevels leaves for LevelScene with no
		// popup left open.
		Do("escape");
		Assert.Contains("text: Levels", Do("show"));
		Do("click btnLevels");
		Assert.Equal("LevelScene", Scene.Current);
		Assert.False(Scene.IsPopupOpen());
	}

	[Fact]
	public void SettingsSwitchSoundNotificationsAndBlindMode()
	{
		BootToMain();
		StartLevel(0);
		Layout(Tiles);
		Do("click menuButton");
		Do("click btnSetting");
		Do("click sfx");
		Assert.False(BMSoundHelper.EnableSFX);
		Do("click bgm");
		Assert.False(BMSoundHelper.EnableBGM);

		// The first click stores 1 under GET_NOTIFICATION and leaves nothing scheduled; the second
		// schedules nine DailyNoti entries and one 7RewardNoti.
		Do("click noti");
		Assert.Equal(1, PlayerPrefs.GetInt("GET_NOTIFICATION"));
		Assert.Empty(Alarm.Scheduled);
		Do("click noti");
		Assert.Equal(9, Alarm.Scheduled.Count(a => a.id == "DailyNoti"));
		Assert.Single(Alarm.Scheduled, a => a.id == "7RewardNoti");

		// The blind mark stays hidden while the settings and pause popups are open and shows only
		// after both are closed.
		Do("click blind");
		Assert.False(GM[0, 0].ColorTile.blindMark.activeSelf);
		Do("click btnClose");
		Do("click btnClose");
		Assert.True(GM[0, 0].ColorTile.blindMark.activeSelf);

		// The SFX switch is kept in PlayerPrefs, so it is still off after a fresh boot on the same
		// prefs file.
		Boot();
		Assert.False(BMSoundHelper.EnableSFX);
	}

	[Fact]
	public void FullTutorialFromSettingsPaysNothingAndHelpOpensHowToPlay()
	{
		BootToMain();
		StartLevel(0);
		Do("click menuButton");
		Do("click btnSetting");
		Do("click Help");
		Assert.True(Scene.IsPopupOpen("HowToPlayPopup"));
		Do("click btnClose");

		Do("click Tutorial");
		Assert.IsType<TutorialManager>(GM);
		// Each step waits 2 seconds before tapping the next cell. When the tutorial ends, the
		// player is back on the pause and settings popups, has paid nothing, and GM is no longer a
		// TutorialManager.
		foreach (string step in new[] { "2 2", "2 2", "2 2", "3 4", "2 2", "2 3", "1 3" })
		{
			Wait(2);
			Do("tap " + step);
		}
		Wait(8);
		Do("click btnOK");
		Wait(1);
		Assert.Equal(new[] { "PausePopup", "SettingPopup" }, Scene.Popups);
		Assert.Equal(0, Coins);
		Assert.IsNotType<TutorialManager>(GM);
	}

	[Fact]
	public void BoosterHelpAndHowToPlayPauseTimeAndRecordTheBoosterHelp()
	{
		BootToMain();
		StartLevel(0);
		Do("click booster");
		Assert.True(GM.IsStopTime);
		Do("click btnOK");
		Assert.False(GM.IsStopTime);
		Assert.Equal(1, PlayerPrefs.GetInt("WATCHED_BOOSTERHELP"));
		// Once the booster help has been watched, no object named boosterQuestion is left under
		// Scene.Top.
		Assert.DoesNotContain("boosterQuestion", Scene.Top.GetComponentsInChildren<Transform>().Select(t => t.name));

		Do("click questionButton");
		Assert.True(Scene.IsPopupOpen("HowToPlayPopup"));
		// Escape closes HowToPlayPopup and play time runs again.
		Do("escape");
		Assert.False(GM.IsStopTime);
	}
}
