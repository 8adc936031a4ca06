/*
 * Tests skin buying and use through the skin scene, then checks single components in isolation:
 * the number-count animation, the press-scaled button, background stretch, editor tiles, hint
 * search and the pooled flying coin. The skin test follows a purchase into play, checking the tile
 * sprite and match sound. `Colors` collects every occupied board cell for the hint checks.
 */
using System.Collections.Generic;
using System.Linq;
using Global;
using PriveLio;
using UnityEngine;
using Xunit;

public class SkinTests : GameTest
{
	[Fact]
	public void BuyingASkinCountsDownTheCoinsThenUseChangesTilesAndSound()
	{
		BootToMain(1000);
		Do("click btnSkin");
		Assert.Contains("skinCount: 1/20", Do("show"));
		// Button numbers are one-based, so button 2 buys `skinData[1]`; the coin label counts
		// down, so the balance is checked only after 1.5 seconds.
		Do("click button 2");
		Assert.True(Data.skinData[1].record.IsPurchased);
		Assert.Contains("skinCount: 2/20", Do("show"));
		Wait(1.5f);
		Assert.Equal(1000 - Data.skinData[1].cost, Coins);
		Do("click button 3");
		Do("click button 4");
		Wait(1.5f);
		Assert.Equal(1000 - Data.skinData[1].cost - Data.skinData[2].cost - Data.skinData[3].cost, Coins);
		Assert.Contains("curCoin: " + Coins + "\n", Do("show"));

		// Clicking an owned skin uses it, so ThemeIndex becomes 1 and the first widget goes back
		// to "use".
		Do("click button 2");
		Assert.Equal(1, GameData.ThemeIndex);
		Assert.Equal(new[] { "use", "in use" }, Scene.Top.GetComponentsInChildren<SkinWidget>().Take(2).Select(w => w.txtButton.text));

		Do("click btnBack");
		StartLevel(0);
		Layout("1.1");
		Assert.Equal("block_skin_starfinder_1", GM[0, 0].ColorTile.sprite.spriteName);
		Do("tap 1 0");
		Assert.Contains("3_match_starfinder", BMSoundHelper.Played);
	}

	[Fact]
	public void TooFewCoinsForASkinOpensTheStore()
	{
		BootToMain(100);
		Do("click btnSkin");
		Do("click button 3");
		Assert.True(Scene.IsPopupOpen("StorePopup"));
		Assert.False(Data.skinData[2].record.IsPurchased);
		Assert.Equal(100, Coins);
	}
}

public class ComponentTests : GameTest
{
	[Fact]
	public void CountAnimationCountsToItsTargetAndCallsBackOnce()
	{
		Boot();
		tk2dTextMesh text = new GameObject("label").AddComponent<tk2dTextMesh>();
		CountAnimation count = text.gameObject.AddComponent<CountAnimation>();
		count.text = text;
		int calls = 0;
		count.Do(250, 1f, false, true, true, "F0", () => calls++);
		Wait(0.5f);
		Assert.InRange(count.num, 1, 249);
		Wait(0.6f);
		// After the full second the label reaches 250, the callback has run exactly once, and the
		// scale is back at 1.
		Assert.Equal(("250", 1), (text.text, calls));
		Assert.Equal(1f, text.transform.localScale.x, 3);

		count.Do(125, 1f, true, true);
		Wait(1.1f);
		// With the first flag set, 125 is shown as minutes and seconds: 2 × 60 + 5 gives "02:05".
		Assert.Equal("02:05", text.text);
	}

	[Fact]
	public void JellyButtonGrowsOnPressAndComesBackOnRelease()
	{
		BootToMain();
		tk2dUIItem item = Scene.Top.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == "btnSkin");
		tk2dBaseSprite sprite = item.GetComponent<tk2dBaseSprite>();
		item.Down();
		Wait(1.4f);
		Assert.Equal(1.1f, sprite.scale.x, 3);
		item.Up();
		Wait(1.4f);
		Assert.Equal(1f, sprite.scale.x, 3);
	}

	[Fact]
	public void StretchFitsTheBackgroundToTheCamera()
	{
		BootToMain();
		Wait(0.1f);
		Transform background = Scene.Top.transform.Find("background");
		Assert.Equal(0.9f, background.localScale.x, 3);
	}

	[Fact]
	public void EditorTileShowsEachPlacementValue()
	{
		EditorTile tile = new GameObject("tile").AddComponent<EditorTile>();
		tile.sp = tile.gameObject.AddComponent<tk2dSprite>();
		tile.SetBoardTile(-2);
		Assert.Equal(("editor", 0f), (tile.sp.spriteName, tile.sp.color.r));
		tile.SetBoardTile(-1);
		Assert.Equal(("editor", 0.5f), (tile.sp.spriteName, tile.sp.color.a));
		tile.SetBoardTile(3);
		Assert.Equal(("basic_03", 3), (tile.sp.spriteName, tile.GetTileType));
	}

	[Fact]
	public void HintInfoFindsTheCellBetweenSameTilesAndNoneAcrossANoCell()
	{
		BootToMain();
		StartLevel(0);
		Layout("1.1.2#2", "3......", ".......", "3......");
		List<Board> hints = GM.hintInfo.GetHintPoints(Colors());
		// Pairs are sorted before comparing, so the order `GetHintPoints` returns does not matter.
		Assert.Equal(new[] { (0, 1), (1, 3) }, hints.Select(b => (b.X, b.Y)).OrderBy(p => p));
		Assert.False(GM.hintInfo.IsClear(Colors()));

		// The no-cell between the 1s blocks their match and the other tiles differ, so there are
		// no hints and the board counts as clear.
		Layout("1#1", "...", "2.3");
		Assert.Empty(GM.hintInfo.GetHintPoints(Colors()));
		Assert.True(GM.hintInfo.IsClear(Colors()));
	}

	static List<Board> Colors()
	{
		// Scans a 9-wide grid of 11 rows: i = 10 gives (1,1) and i = 98 gives (8,10).
		return Enumerable.Range(0, 99).Select(i => GM[i % 9, i / 9]).Where(b => b.ColorTile != null).ToList();
	}

	[Fact]
	public void MoveCoinFliesToItsTargetAndGoesBackToThePool()
	{
		Boot();
		MoveCoin coin = BMPool.GetItem<MoveCoin>("MoveCoin");
		coin.MoveTo(new Vector3(3, 4, 0));
		Wait(1.1f);
		Assert.Equal(2.6f, coin.transform.position.x, 3);
		Assert.False(coin.gameObject.activeSelf);
		// Getting the same instance back shows the finished coin was deactivated and returned to
		// the pool.
		Assert.Same(coin, BMPool.GetItem<MoveCoin>("MoveCoin"));
	}
}
