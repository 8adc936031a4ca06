/*
 * Drives whole level runs through the shared GameTest helpers: boot to the main scene, start a
 * level, lay out tiles, then tap, wait and click while checking score, game state, popups, saved
 * level records and coins. The tests cover clear rewards, star grades, the gift bar, hints and
 * idle hints, touch help, failing, retrying and the level-fifteen endless-mode offer. Each `Do`
 * command runs against the live scene, so waits are needed wherever a popup or payout is animated.
 */
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

public class LevelPlayTests : GameTest
{
	[Fact]
	public void PerfectClearRecordsTheLevelPaysStarsAndGoesToTheNextLevel()
	{
		BootToMain();
		StartLevel(0);
		// Tapping (1,2) fills the gap between the two 2s and tapping (1,0) fills the gap between
		// the 1s; each pair adds 10, so the score goes 10 then 20 and the emptied board becomes
		// CLEAR.
		Layout("1.1", "...", "2.2");
		Do("tap 1 2");
		Assert.Equal(10, GM.Score);
		Do("tap 1 0");
		Assert.Equal(20, GM.Score);
		Assert.Equal(GAME_STATE.CLEAR, GM.State);

		Wait(2);
		Assert.True(Scene.IsPopupOpen("ClearPopup"));
		LevelRecord record = Data.levelData[0].record;
		Assert.Equal((true, true, 3, 20), (record.Cleared, record.IsPerfect, record.Grade, record.BestScore));
		Assert.True(Data.levelData[1].record.IsOpened);
		Assert.Contains("Perfect!", Do("show"));

		Wait(2);
		Do("click nextButton");
		Wait(2);
		// Grade 3 pays 30 coins here, which is why the balance is 30 after the next-level click.
		Assert.Equal(30, Coins);
		Assert.Same(Data.levelData[1], GameData.CurrentLevel);
		Assert.True(Scene.IsPopupOpen("RibbonPopup"));
	}

	[Fact]
	public void StarsDropWithTimeAndBoostersPayTenCoinsEach()
	{
		BootToMain();
		StartLevel(0);
		// Waiting 31 seconds before clearing costs a star, so grade is 2; the payout 20 + 20 is 2
		// stars × 10 plus 2 boosters × 10.
		Wait(31);
		Layout("1.1", "...", "2.3");
		GM.BoosterCount = 2;
		GM.Score = 30;
		Do("tap 1 2");
		Wait(4);
		Assert.True(Scene.IsPopupOpen("ClearPopup"));
		Assert.Equal(2, Data.levelData[0].record.Grade);

		Wait(2);
		Do("click closeButton");
		Wait(2);
		Assert.Equal(20 + 20, Coins);
		Assert.Equal("LevelScene", Scene.Current);
	}

	[Fact]
	public void GiftBarPaysAHundredCoinsAtTwentyStars()
	{
		BootToMain();
		// Six levels at 3 stars give 18, so clearing level 0 pushes the bar past 20.
		for (int i = 1; i <= 6; i++)
			Data.levelData[i].record.Grade = 3;
		StartLevel(0);
		Layout("1.1");
		Do("tap 1 0");
		Wait(2);
		Assert.True(Scene.IsPopupOpen("ClearPopup"));
		// Escape is ignored while the gift bar is still animating, so the popup stays open.
		Do("escape");
		Assert.True(Scene.IsPopupOpen("ClearPopup"));
		Wait(7);
		Assert.Equal(100, Coins);
		Do("escape");
		Wait(2);
		// 130 is the 100-coin gift plus the 30 coins for this clear, paid only once the popup
		// closes.
		Assert.Equal(130, Coins);
		Assert.Equal("LevelScene", Scene.Current);
	}

	[Fact]
	public void MissShowsTheHintInEarlyLevelsAndIdleShowsItAfterFourSeconds()
	{
		BootToMain();
		StartLevel(0);
		Layout("1.1......", ".........", "2.......2");
		Do("tap 5 1");
		Assert.True(GM.guideSquare.activeSelf);
		Assert.Equal(1, GM.failEffect.playCount);
		Assert.Contains("  0 2...*...2", Do("show"));

		Do("tap 1 2");
		Assert.False(GM.guideSquare.activeSelf);
		Layout("1.1......", ".........", "........2");
		// The idle hint threshold lies between 3.9 and 4.1 seconds, so both waits are checked.
		Wait(3.9f);
		Assert.False(GM.guideSquare.activeSelf);
		Wait(0.2f);
		Assert.True(GM.guideSquare.activeSelf);
	}

	[Fact]
	public void TouchingATileInEarlyLevelsOpensTheTouchHelp()
	{
		BootToMain();
		StartLevel(0);
		Layout("1.1");
		Do("tap 0 0");
		Assert.True(Scene.IsPopupOpen("HelpPopup"));
		Assert.True(GM.IsStopTime);
		Assert.True(((HelpPopupHandler)Scene.Top.GetComponent(typeof(HelpPopupHandler))).touchHelp.activeSelf);
		Do("click btnOK");
		Assert.False(GM.IsStopTime);
	}

	[Fact]
	public void NoMovesUnderTheLevelsScoreFailsAndTheFailPopupRetriesOrCloses()
	{
		BootToMain();
		StartLevel(0);
		// No pair can match and the score is under the level's score, so the tap ends the level as
		// failed.
		Layout("1.2");
		Do("tap 1 0");
		Assert.True(Scene.IsPopupOpen("FailPopup"));

		Do("click retryButton");
		Assert.True(Scene.IsPopupOpen("RibbonPopup"));
		Wait(3);
		Assert.True(GM.IsGameStart);
		Assert.Equal(0, GM.Score);

		Layout("1.2");
		Do("tap 1 0");
		Do("click closeButton");
		Assert.Equal("LevelScene", Scene.Current);
	}

	[Fact]
	public void LevelWithMovesLeftOrAboveTheScoreIsNotFailed()
	{
		BootToMain();
		StartLevel(0);
		Layout("1.2.2");
		GM.Score = 40;
		// This tap misses, but the two 2s can still meet through (3,0), so no fail popup opens.
		Do("tap 1 0");
		Assert.False(Scene.IsPopupOpen("FailPopup"));
		Do("tap 3 0");
		Wait(1);
		Assert.False(Scene.IsPopupOpen("FailPopup"));
		Assert.Equal(GAME_STATE.CLEAR, GM.State);
	}

	[Fact]
	public void LevelFifteenClearOffersEndlessModeWhichOpensFromTheMainScene()
	{
		BootToMain(1000);
		Data.gameData.record.isPurchasedInfiniteMode = false;
		StartLevel(14);
		Layout("1.1");
		Do("tap 1 0");
		Wait(2);
		Assert.Equal(new[] { "ClearPopup", "EndlessModePopup" }, Scene.Popups);
		Do("click button");
		Assert.Equal("MainScene", Scene.Current);
		Assert.True(Scene.IsPopupOpen("LockedPopup"));

		Do("click button");
		Assert.True(Data.gameData.record.isPurchasedInfiniteMode);
		Do("click btnEndless");
		Assert.Equal("PlayScene", Scene.Current);
		Assert.False(GameData.IsLevelMode());
	}
}
