using System;
using System.IO;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the player on a fresh PlayerPrefs file and drives it with its own commands.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

	protected GameTest()
	{
		GameData.ThemeIndex = 0;
		GameData.IsGetSkinFree = false;
		GameData.canShowInfiniteMode = false;
	}

	public void Dispose() { File.Delete(prefs); }

	protected static Root Data { get { return DataContainer<Root>.Data; } }
	protected static GameManager GM { get { return GameData.GM; } }
	protected static int Coins { get { return Wallet.GetItemCount("coin"); } }

	protected void Boot() { Player.Boot(prefs, 7); }
	protected static string Do(string command) { return Player.Command(command); }
	protected static void Wait(float seconds) { Player.Wait(seconds); }

	protected static void PlayRuleTutorial()
	{
		foreach (string step in new[] { "wait 1", "tap 2 2", "wait 2", "tap 2 2", "wait 2", "tap 2 2", "wait 3", "click btnOK", "wait 1" })
			Do(step);
	}

	/// <summary>A second start after the rule tutorial: the main scene, with the coins given.</summary>
	protected void BootToMain(int coins = 0)
	{
		Boot();
		Data.gameData.record.isClearTutorialRule = true;
		Data.gameData.SaveContext();
		PlayerPrefs.SetString("FIRST_REWARD", DateTime.Now.ToString("yyyy/MM/dd"));
		PlayerPrefs.SetInt("GET_REWARD_0", 1);
		Wallet.Gain("coin", coins);
		Wallet.Save();
		Boot();
	}

	/// <summary>From the main scene into level index (ribbon included), ready for taps.</summary>
	protected void StartLevel(int index)
	{
		Do("click btnLevels");
		GameData.SetCurrentLevel(Data.levelData[index]);
		Scene.ChangeTo("PlayScene");
		Wait(3);
	}

	/// <summary>Lays out the board: rows from the top, '#' no cell, '.' empty, '1'..'8' a colour.</summary>
	protected static void Layout(params string[] rows)
	{
		foreach (GameObject container in new[] { GM.containerC, GM.containerD })
			for (int i = container.transform.childCount - 1; i >= 0; i--)
				BMPool.Abandon(container.transform.GetChild(i).gameObject);
		for (int y = 0; y < GameManager.HEIGHT; y++)
			for (int x = 0; x < GameManager.WIDTH; x++)
			{
				char c = y < rows.Length && x < rows[rows.Length - 1 - y].Length ? rows[rows.Length - 1 - y][x] : '#';
				Board b = GM[x, y];
				b.ResetBoard();
				b.SetupBoard(c == '#' ? -2 : c == '.' ? -1 : c - '0');
			}
	}
}
