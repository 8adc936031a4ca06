/*
 * Checks what a boot does: the first run opens the rule tutorial over level 1 with ads running,
 * and later runs open the main scene. Terms appear only under a Korean LANG, and ad-free stops ads
 * both at once and on later boots. `TutorialTests` plays the rule and bonus tutorials, showing
 * that only the asked-for cell is accepted and how score and booster points grow.
 */
using System;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstRunOpensRuleTutorialOverLevelOneLaterRunsTheMainScene()
	{
		Boot();
		Assert.Equal("PlayScene", Scene.Current);
		Assert.True(Scene.IsPopupOpen("TutorialPopup"));
		Assert.True(Data.gameData.record.isLevelMode);
		Assert.Same(Data.levelData[0], GameData.CurrentLevel);
		Assert.True(Context.AdManager.IsRunning);
		Assert.Equal(180, Context.AdManager.SkipSeconds);
		Assert.False(BMTerms.Shown);

		Data.gameData.record.isClearTutorialRule = true;
		Data.gameData.SaveContext();
		Boot();
		Assert.Equal("MainScene", Scene.Current);
	}

	[Fact]
	public void TermsOnlyOnKoreanSystem()
	{
		string lang = Environment.GetEnvironmentVariable("LANG");
		// LANG is restored in `finally` so the Korean setting cannot leak into later tests even if
		// `Boot` throws.
		Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
		try { Boot(); }
		finally { Environment.SetEnvironmentVariable("LANG", lang); }
		Assert.True(BMTerms.Shown);
	}

	[Fact]
	public void AdFreeStopsAdsAtOnceAndOnLaterStarts()
	{
		Boot();
		Wallet.Gain("adfree", 1);
		Assert.False(Context.AdManager.IsRunning);
		Assert.False(BannerAnchor.BannerActive);

		// Saving the wallet makes the ad-free item survive the next boot.
		Wallet.Save();
		Boot();
		Assert.False(Context.AdManager.IsRunning);
		Assert.False(BannerAnchor.BannerActive);
	}
}

public class TutorialTests : GameTest
{
	[Fact]
	public void RuleTutorialPaysOnceThenTheRibbonStartsLevelOne()
	{
		Boot();
		PlayRuleTutorial();
		Assert.Equal(200, Coins);
		Assert.True(Data.gameData.record.isClearTutorialRule);
		Assert.True(Scene.IsPopupOpen("RibbonPopup"));
		Assert.Contains("Level 1", Do("show"));
		Assert.False(GM.IsGameStart);

		Wait(3);
		Assert.False(Scene.IsPopupOpen());
		Assert.True(GM.IsGameStart);
		// After the ribbon, the game manager is no longer the tutorial one.
		Assert.IsNotType<TutorialManager>(GM);
	}

	[Fact]
	public void TutorialOnlyAcceptsTheCellItAsksFor()
	{
		Boot();
		Do("wait 1");
		// The tutorial ignores this cell, so the tile at (0,2) stays; the asked-for tap at (2,2)
		// then clears (0,2) and (4,2).
		Do("tap 1 2");
		Assert.NotNull(GM[0, 2].ColorTile);
		Do("tap 2 2");
		Assert.Null(GM[0, 2].ColorTile);
		Assert.Null(GM[4, 2].ColorTile);
	}

	[Fact]
	public void BonusTutorialAtLevelTenScoresThreeFourAndDoubleMatches()
	{
		BootToMain();
		StartLevelWithTutorial(9);
		TutorialManager tm = (TutorialManager)GM;

		Do("tap 3 4");
		// The first tap is not the asked-for cell and scores nothing.
		Assert.Equal(0, tm.Score);
		Do("tap 2 2");
		Assert.Equal((40, 3), (tm.Score, tm.BoosterPoint));
		Wait(1);
		Do("tap 2 3");
		// Scores rise by 40, 100 and 70 and booster points by 3, 5 and 4, ending at 210 and 12,
		// which fills one booster.
		Assert.Equal((140, 8), (tm.Score, tm.BoosterPoint));
		Wait(1);
		Do("tap 1 3");
		Assert.Equal((210, 12), (tm.Score, tm.BoosterPoint));
		Assert.Equal(1, tm.BoosterCount);

		Wait(8);
		Do("click btnOK");
		Wait(1);
		Assert.Equal(200, Coins);
		Assert.True(Data.gameData.record.isClearTutorialBonus);
		Assert.True(Scene.IsPopupOpen("RibbonPopup"));
	}

	void StartLevelWithTutorial(int index)
	{
		Do("click btnLevels");
		// Setting the level directly skips the widget click, which would start the level without
		// this tutorial check.
		GameData.SetCurrentLevel(Data.levelData[index]);
		Scene.ChangeTo("PlayScene");
		Do("show");
		Assert.True(Scene.IsPopupOpen("TutorialPopup"));
		Wait(1);
	}

	[Fact]
	public void TutorialMatchStopsAtNoCell()
	{
		BootToMain();
		StartLevelWithTutorial(9);
		// Between (2,2) and the 2 above at (2,4): put a no-cell at (2,3).
		GM[2, 3].ResetBoard();
		GM[2, 3].SetupBoard(-2);
		Do("tap 2 2");
		// Only the (2,2) pair scores its 10, and the 2 below at (2,1) stays in place.
		Assert.Equal(10, GM.Score);
		Assert.NotNull(GM[2, 1].ColorTile);
	}
}
