/*
 * Plays swipes on saved 3x3 boards and checks sliding, merging, spawning, scoring, game over and
 * saving on leaving; boards from SaveLastRow leave only the bottom row able to move left.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	[Fact]
	public void SwipeSlidesAndMergesTilesSpawnsOneAndAddsScoreComboAndBest()
	{
		// Left turns 2 2 8 into 4 8 and spawns at the bottom right; the expected score 15 beats
		// the saved best of 12.
		SaveLastRow("2 2 8", 10, 1);
		SetPrefs("0_3_0_BestScoreRecord=12");
		Start();

		Do("left");

		AssertBoard("2 4 2", "4 2 16", "4 8 ?");
		Assert.Equal("+4", Game.Label("ScorePopup"));
		Assert.Equal("COMBO +1", Game.Label("ComboText"));
		Assert.Equal("15", Game.Label("Score"));
		Assert.Equal("15", Game.Label("Best"));
	}

	[Fact]
	public void GameOverGreysTheTilesAndShowsTheResultWithTheModesBests()
	{
		// The merge makes the game's highest combo, 3; the last move merges nothing and fills the board.
		Save(Board(100, 2, "2 4 2", "8 32 16", "8 8 ."));
		SetPrefs("0_3_0_BestScoreRecord=500", "0_3_0_BestNumberRecord=64", "0_3_0_BestComboRecord=1");
		Start();

		Do("left", "right", "wait 3");

		Assert.All(Object.FindObjectsOfType<Tile>(), tile => Assert.StartsWith("[e9e6e2ff]", tile.tileLabel.text));
		Assert.Equal("ResultPanel", Open());
		Assert.Equal("118", Game.Label("scoreValue"));
		Assert.Equal("32", Game.Label("numberValue"));
		Assert.Equal("3", Game.Label("comboValue"));
		// The bests come from the 0_3_0 records: 500 and 64 stay, being above 118 and 32, while
		// the combo record 1 rises to 3 and is saved.
		Assert.Equal("500", Game.Label("bestScoreValue"));
		Assert.Equal("64", Game.Label("bestNumberValue"));
		Assert.Equal("3", Game.Label("bestComboValue"));
		Assert.Contains("0_3_0_BestComboRecord=3", SavedPrefs());
	}

	[Fact]
	public void RetryFromTheResultStartsAFreshGame()
	{
		// Left turns . 2 8 into 2 8 and the spawn under the 16 ends the game; with no best saved,
		// the 40 becomes the best.
		SaveLastRow(". 2 8", 40);
		Start();
		Do("left", "wait 3");

		Do("click GameManager.OnRetryAgain");

		Assert.Equal("", Open());
		Assert.Equal(2, TileCount());
		Assert.Equal("0", Game.Label("Score"));
		Assert.Equal("40", Game.Label("Best"));
		// The first swipe that can move the two tiles moves them: up when the top row is empty, else down.
		Do(Rows(game.board)[0] == ". . ." ? "up" : "down", "pause");
		// The pause writes history.dat; index 1 shows the history restarted with the new game.
		HistoryData last = Read<System.Collections.Generic.List<HistoryData>>("history.dat")[^1];
		Assert.Equal(1, last.index);
		// The new game's highest number starts again: one move from two tiles reaches 8 at most.
		Assert.InRange(last.number, 0, 8);
	}

	[Fact]
	public void AStraightRightSwipeMovesTheTilesRight()
	{
		// Only the top row can move: 2 . 4 becomes . 2 4, and the spawn takes the freed left cell.
		Save(Board(0, 0, "2 . 4", "4 8 16", "8 16 4"));
		Start();

		Do("right");

		AssertBoard("? 2 4", "4 8 16", "8 16 4");
	}

	[Fact]
	public void LeavingTheAppSavesTheGameAndTheNextStartPutsItBack()
	{
		// The stone keeps its cell: # 2 2 becomes # 4 ., adding 4 to 6 for the score 10 checked
		// below.
		HistoryData stone = Board(6, 0, "# 2 2", ". . .", ". . .");
		stone.game_type = eGAME_TYPE.kGAME_TYPE_STONE_TILE;
		Save(stone);
		Start();
		Do("left");
		string[] rows = Rows(game.board);
		// The history file saved above must be gone while the game runs; the pause writes it again
		// for the next start.
		Assert.False(File.Exists(Path.Combine(dataDir, "history.dat")));

		Do("pause");
		Assert.Equal(0, SavedStars());
		Start();

		Assert.Equal(rows, Rows(game.board));
		Assert.StartsWith("# 4 ", rows[0]);
		Assert.Equal("10", Game.Label("Score"));
		Assert.Equal("STONE TILE 3x3 ", Game.Label("ModeTitle"));
	}

	[Fact]
	public void ATileMergesAtMostOncePerMove()
	{
		// 2 2 4 gives 4 4, not 8: the new 4 can't merge again in the same move.
		SaveLastRow("2 2 4");
		Start();

		Do("left");

		AssertBoard("2 4 2", "4 2 16", "4 4 ?");
		Assert.Equal("4", Game.Label("Score"));
	}

	[Fact]
	public void AMoveThatChangesNothingSpawnsNothingAndAddsNoMove()
	{
		// 2 8 . is already packed to the left, so the swipe changes nothing.
		SaveLastRow("2 8 .", 20);
		Start();

		string output = Output("left", "pause");

		AssertBoard("2 4 2", "4 2 16", "2 8 .");
		Assert.Equal("20", Game.Label("Score"));
		Assert.DoesNotContain("BlockMove", output);
		Assert.Single(Read<System.Collections.Generic.List<HistoryData>>("history.dat"));
	}

	/// <summary>
	/// Both rows fill the board; with . 2 8 no neighbours match, while . 4 8 leaves a 4 above a 4
	/// in the left column.
	/// </summary>
	[Theory]
	[InlineData(". 2 8", "ResultPanel")]
	[InlineData(". 4 8", "")]
	public void AFullBoardEndsTheGameOnlyWithoutANeighbouringPair(string bottomRow, string open)
	{
		SaveLastRow(bottomRow);
		Start();

		Do("left", "wait 3");

		Assert.Equal(9, TileCount());
		Assert.Equal(open, Open());
	}
}
