/*
 * Checks a first start with no saved moves: GridType=5 gives a 5x5 board of two tiles, the best
 * comes from the 0_5_0 record key and the star points from userdata.dat.
 */
using Xunit;

public class NewGameTests : GameTest
{
	[Fact]
	public void NewGameShowsTwoTilesOfTheSavedSizeAndTheSavedStarPoints()
	{
		SetPrefs("GridType=5", "0_5_0_BestScoreRecord=120");
		SaveStars(7);

		Start();

		Assert.Equal(5, Game.Grid(game.board).GetLength(0));
		Assert.Equal(2, TileCount());
		Assert.Equal("CLASSIC 5x5 ", Game.Label("ModeTitle"));
		Assert.Equal("0", Game.Label("Score"));
		Assert.Equal("120", Game.Label("Best"));
		Assert.Equal("7", Game.Label("StarPoints"));
	}
}
