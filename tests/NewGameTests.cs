using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class NewGameTests : GameTest
{
	[Fact]
	public void NewGameShowsTwoTilesOfTheSavedSizeAndTheSavedStarPoints()
	{
		Directory.CreateDirectory(dataDir);
		File.WriteAllLines(Path.Combine(dataDir, "PlayerPrefs.txt"), new[] { "GridType=5", "0_5_0_BestScoreRecord=120" });
		using (FileStream file = File.Create(Path.Combine(dataDir, "userdata.dat")))
			new BinaryFormatter().Serialize(file, new UserData { star_point = 7 });

		Start();

		Assert.Equal(5, Game.Grid(game.board).GetLength(0));
		Assert.Equal(2, TileCount());
		Assert.Equal("CLASSIC 5x5 ", Game.Label("ModeTitle"));
		Assert.Equal("0", Game.Label("Score"));
		Assert.Equal("120", Game.Label("Best"));
		Assert.Equal("7", Game.Label("StarPoints"));
	}
}
