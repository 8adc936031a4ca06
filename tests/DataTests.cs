/*
 * Checks the data layer in two ways. A Root written by DataBuilder and read back must keep its
 * fields. The shipped data loaded by Boot must also keep a level record saved with SaveContext
 * through a second Boot on the same prefs file.
 */
using System.IO;
using System.Linq;
using Data;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void DataBuilderRoundTripKeepsFieldsAndDropsNullLevels()
	{
		// The null entry between the two levels is dropped on the round trip, so the array read
		// back has length 2; tileInfo keeps its negative codes -2 and -1, the values Layout uses
		// for no cell and an empty cell.
		Root root = new Root
		{
			gameData = new Data.GameData { key = "g" },
			levelData = new[]
			{
				new LevelData { index = 0, colorCount = 2, emptyProbability = 30, timeToGet = new[] { 10, 20 }, tileInfo = new[] { -2, -1, 0, 5 }, key = "l1" },
				null,
				new LevelData { index = 1, colorCount = 8, emptyProbability = 50, timeToGet = new[] { 30, 60 }, tileInfo = new[] { 1, 2 }, key = "l2" },
			},
			skinData = new[]
			{
				new SkinData { index = 0, name = "basic", cost = 0, sound = "s0", blind = 1, order = 0, key = "s1" },
				new SkinData { index = 1, name = "fruit", cost = 300, sound = "s1", blind = 0, order = 3, key = "s2" },
			},
		};
		MemoryStream stream = new MemoryStream();
		new DataBuilder().Serialize(stream, root);
		// Rewinds the stream to the start, since writing leaves it at the end and the read would
		// otherwise begin past the written bytes.
		stream.Position = 0;
		Root back = (Root)new DataBuilder().Deserialize(stream, null, typeof(Root));

		Assert.Equal("g", back.gameData.key);
		Assert.Equal(2, back.levelData.Length);
		Assert.Equal(new[] { -2, -1, 0, 5 }, back.levelData[0].tileInfo);
		Assert.Equal(new[] { 30, 60 }, back.levelData[1].timeToGet);
		Assert.Equal(new[] { 8, 50, 1 }, new[] { back.levelData[1].colorCount, back.levelData[1].emptyProbability, back.levelData[1].index });
		Assert.Equal("l2", back.levelData[1].key);
		SkinData skin = back.skinData[1];
		Assert.Equal(("fruit", 300, "s1", 0, 3, "s2"), (skin.name, skin.cost, skin.sound, skin.blind, skin.order, skin.key));
	}

	[Fact]
	public void ShippedFileLoadsAndRecordsSurviveRestart()
	{
		Boot();
		Assert.Equal(20, Data.levelData.Length);
		Assert.All(Data.levelData, l => Assert.Equal(99, l.tileInfo.Length));
		Assert.Equal(Enumerable.Range(0, 20), Data.skinData.Select(s => s.order));
		// At the first start only level 0 is open.
		Assert.True(Data.levelData[0].record.IsOpened);
		Assert.False(Data.levelData[1].record.IsOpened);

		Data.levelData[0].record.Cleared = true;
		Data.levelData[0].record.Grade = 2;
		// Saving level 0's record and booting again reloads it from the same prefs path; clearing
		// level 0 opens level 1 but leaves level 2 shut.
		Data.levelData[0].SaveContext();
		Boot();

		Assert.True(Data.levelData[0].record.Cleared);
		Assert.Equal(2, Data.levelData[0].record.Grade);
		Assert.True(Data.levelData[1].record.IsOpened);
		Assert.False(Data.levelData[2].record.IsOpened);
	}
}
