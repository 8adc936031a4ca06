/*
 * Drives endless mode from the main scene. StartEndless marks the mode as bought, enters it and
 * waits out the start. Each test then lays out a board and checks tile spawning, the tiles added
 * after missed taps, the move to the next speed, the end of a run and the coins kept on leaving.
 */
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class EndlessTests : GameTest
{
	void StartEndless()
	{
		BootToMain();
		Data.gameData.record.isPurchasedInfiniteMode = true;
		Do("show");
		Do("click btnEndless");
		Assert.Contains("level: Speed 1", Do("show"));
		Wait(3);
	}

	/// <summary>
	/// Counts colour tiles over 99 cells, a grid 9 wide and 11 high: i % 9 gives x and i / 9 gives
	/// y, so i = 10 is cell (1, 1).
	/// </summary>
	static int ColorTiles() { return Enumerable.Range(0, 99).Count(i => GM[i % 9, i / 9].ColorTile != null); }

	[Fact]
	public void RandomBoardSpawnsAPenaltyTileEverySpawnTime()
	{
		StartEndless();
		Assert.False(GameData.IsLevelMode());
		Assert.All(Enumerable.Range(0, 9), x => Assert.Equal(TILETYPE.EMPTY, GM[x, 0].TileType));
		// SpawnTime starts at 5 seconds, so a wait of 5.1 lets exactly one spawn through.
		Assert.Equal(5f, GM.SpawnTime);
		int before = ColorTiles();
		Wait(5.1f);
		Assert.Equal(before + 1, ColorTiles());
	}

	[Fact]
	public void FirstMissShowsThePenaltyHelpLaterMissesDropTiles()
	{
		StartEndless();
		// These rows hold 12 colour tiles (2 + 5 + 5). The first miss only opens the help and adds
		// nothing, leaving 12. The second miss adds 2, giving 14. With PenaltyCount set to 5, a
		// miss on a fresh layout adds 4, giving 16.
		string[] board = { "1.2......", ".........", "3.3.4.4.5", ".........", "5.6.6.7.7" };
		Layout(board);
		Do("tap 1 4");
		Assert.True(Scene.IsPopupOpen("HelpPopup"));
		Assert.Equal(1, PlayerPrefs.GetInt("FIRST_PENALTY"));
		Do("click btnOK");
		Assert.Equal(12, ColorTiles());

		Do("tap 1 4");
		Assert.Equal(14, ColorTiles());
		Assert.Equal(1, GM.PenaltyCount);

		Layout(board);
		GM.PenaltyCount = 5;
		Do("tap 1 4");
		Assert.Equal(16, ColorTiles());
	}

	[Fact]
	public void PerfectClearAlsoGoesToTheNextSpeedWithoutALevelRecord()
	{
		StartEndless();
		Layout("1.1");
		Do("tap 1 0");
		Wait(4);
		Assert.Equal(1, GameData.InfiniteLevel);
		// The endless clear leaves level 0's record untouched, so no perfect is stored for it.
		Assert.False(Data.levelData[0].record.IsPerfect);
	}

	[Fact]
	public void ClearGoesToTheNextSpeedWithTheScoreCarried()
	{
		StartEndless();
		Layout("1.1......", ".........", "2.3......");
		Do("tap 1 2");
		// The pair gives 10, and the score is 110 by the next speed. The spawn time shrinks by a
		// factor of 0.946 per speed: 5 × 0.946 = 4.73 at InfiniteLevel 1, which is shown as Speed
		// 2.
		Assert.Equal(10, GM.Score);
		Wait(5);
		Assert.Equal(1, GameData.InfiniteLevel);
		Assert.Equal(110, GM.Score);
		Assert.Equal(110, Data.gameData.record.infScore);
		Assert.Equal(5 * Mathf.Pow(0.946f, 1), GM.SpawnTime);
		Assert.Contains("level: Speed 2", Do("show"));
	}

	[Fact]
	public void FullBoardEndsTheRunWithANewBestAndRetryStartsAgain()
	{
		StartEndless();
		PlayerPrefs.SetInt("FIRST_PENALTY", 1);
		// Preset so the miss does not stop on the first-penalty help. The 3×3 board has only its
		// centre empty, and every cell outside it is a '#' no-cell for Layout.
		Layout("121", "3.4", "565");
		GM.Score = 500;
		Do("tap 1 1");
		Wait(2);
		Assert.True(Scene.IsPopupOpen("ClearPopup"));
		Assert.Contains("title: New Best!", Do("show"));
		Assert.Equal(500, Data.gameData.record.infBestScore);

		Wait(1);
		Do("click retryButton");
		Wait(2);
		// The expected coins match the score divided by 100 and rounded down in both tests: 500
		// gives 5 here and 1250 gives 12 below.
		Assert.Equal(5, Coins);
		Assert.Equal(0, GameData.InfiniteLevel);
		Assert.Equal(0, GM.Score);
		Assert.True(Scene.IsPopupOpen("RibbonPopup"));
	}

	[Fact]
	public void LeavingThroughThePauseSavesTheRunsCoins()
	{
		StartEndless();
		GM.Score = 1250;
		Do("click menuButton");
		Assert.Contains("text: Main", Do("show"));
		// The trailing newline keeps 12 from matching a longer number such as 120.
		Assert.Contains("curCoin: 12\n", Do("click btnLevels"));
		Assert.Equal("MainScene", Scene.Current);
		Assert.Equal(12, Coins);
		Assert.Equal(1250, Data.gameData.record.infBestScore);
	}
}
