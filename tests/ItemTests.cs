/*
 * Exercises the item panels on seeded games: undo goes back to an earlier saved move for star
 * points, rewarded ads add star points up to 200, and the hammer removes a tapped tile for 10.
 * Each test writes history.dat and userdata.dat first, then checks labels, open panels, the board
 * and the files written back.
 */
using System.Collections.Generic;
using Xunit;

public class ItemTests : GameTest
{
	[Fact]
	public void UndoShowsAnEarlierBoardWithItsCostAndApplyRestoresItForTheCost()
	{
		// Three saved moves; with the extra down move below, Undo -1 shows the third saved board
		// and Undo -2 the second, for 2 and then 3 star points.
		Save(Board(4, 1, "4 . .", ". . .", ". 2 ."), Board(8, 2, "8 . .", ". . 2", ". . ."), Board(12, 0, "8 2 .", ". . .", ". . 4"));
		SaveStars(10);
		Start();
		// A move after the start numbers its history on from the saved moves.
		Do("down");

		Do("click GameManager.OnItem");
		Assert.Equal("ItemChoicePanel HistoryChoicePanel", Open());
		Assert.Equal(new[] { "8 2 .", ". . .", ". . 4" }, Rows(game.historyBoard));
		Assert.Equal("Undo -1", Game.Label("UndoTitle"));
		Assert.Equal("[ff0000]2", Game.Label("StarPointCostValue"));
		Do("click HistoryChoicePanel.OnRightArrow");
		Assert.Equal(new[] { "8 . .", ". . 2", ". . ." }, Rows(game.historyBoard));
		Assert.Equal("[ff0000]3", Game.Label("StarPointCostValue"));

		// The pause saves the game, so the files read below hold the undone state: 10 - 3 = 7 star
		// points, and the second board's score 8 and combo 2.
		Do("click HistoryChoicePanel.OnApplyHistoryBack", "pause");

		Assert.Equal("", Open());
		AssertBoard("8 . .", ". . 2", ". . .");
		Assert.Equal("8", Game.Label("Score"));
		Assert.Equal("7", Game.Label("StarPoints"));
		Assert.Equal(7, SavedStars());
		Assert.Equal(2, Read<List<HistoryData>>("history.dat")[^1].combo);
	}

	[Fact]
	public void UndoWithoutHistorySaysSoAndApplyDoesNothing()
	{
		// No history.dat is written, so there is nothing to go back to.
		SaveStars(10);
		Start();

		Do("click GameManager.OnItem", "click HistoryChoicePanel.OnApplyHistoryBack");

		Assert.Equal("No history", Game.Label("UndoTitle"));
		Assert.Equal("ItemChoicePanel HistoryChoicePanel", Open());
		Assert.Equal("10", Game.Label("StarPoints"));
	}

	[Fact]
	public void UndoAndHammerWithTooFewStarPointsOnlySayLackPoints()
	{
		// One star point is below both the 2 that one undo step costs and the hammer's 10.
		Save(Board(4, 0, "4 . .", ". . .", ". . 2"), Board(8, 0, "8 . .", ". . .", ". 2 ."));
		SaveStars(1);
		Start();

		Do("click GameManager.OnItem", "click HistoryChoicePanel.OnApplyHistoryBack");
		Assert.Equal("Not enough star points.", Game.Label("Toast"));
		Assert.Equal("8", Game.Label("Score"));
		// tap takes x, then y counted from the bottom, so 0 2 hits the top-left 8.
		Do("wait 3", "click ItemChoicePanel.OnHammer", "click ItemChoicePanel.OnHammerApply", "tap 0 2");

		Assert.Equal("Not enough star points.", Game.Label("Toast"));
		Assert.Equal("ItemChoicePanel HammerChoicePanel", Open());
		AssertBoard("8 . .", ". . .", ". 2 .");
		Assert.Equal("1", Game.Label("StarPoints"));
	}

	[Fact]
	public void RewardedAdsAddAStarPointEachUpTo200()
	{
		// 199 + 1 reaches the cap exactly and shows no toast; the next ad is refused with a toast.
		SaveStars(199);
		Start();
		Do("click GameManager.OnItem", "click HistoryChoicePanel.OnAdView");
		Assert.Equal("200", Game.Label("StarPoints"));
		Assert.Null(Game.Label("Toast"));

		Do("click HistoryChoicePanel.OnAdView");

		Assert.Equal("200", Game.Label("StarPoints"));
		Assert.Equal("Star points are capped at 200.", Game.Label("Toast"));
		Assert.Equal(200, SavedStars());
	}

	[Fact]
	public void HammerRemovesTheTappedTileForTenStarPoints()
	{
		Save(Board(0, 0, "2 4 .", ". . .", ". . 8"));
		SaveStars(15);
		Start();
		Do("click GameManager.OnItem", "click ItemChoicePanel.OnHammer");
		Assert.Equal("Remove one tile for 10 star points.", Game.Label("HammerComment"));

		// Apply closes every panel and waits for a tap; 15 - 10 leaves the 5 star points checked
		// once the tap removes the 8 at x 2, y 0.
		Do("click ItemChoicePanel.OnHammerApply");
		Assert.Equal("", Open());
		Assert.Equal("Tap a tile to remove it. Press back to cancel.", Game.Label("Toast"));
		Do("tap 2 0");

		AssertBoard("2 4 .", ". . .", ". . .");
		Assert.Equal("The tile was removed with the hammer.", Game.Label("Toast"));
		Assert.Equal("5", Game.Label("StarPoints"));
		Assert.Equal(5, SavedStars());
	}

	[Fact]
	public void HammerCantRemoveTheStone()
	{
		// The stone sits at x 0, y 2, the cell that tap 0 2 hits; the refusal keeps both the board
		// and the star points.
		Save(Board(0, 0, "# 2 .", ". . .", ". . 4"));
		SaveStars(10);
		Start();

		Do("click GameManager.OnItem", "click ItemChoicePanel.OnHammer", "click ItemChoicePanel.OnHammerApply", "tap 0 2");

		Assert.Equal("The stone tile can't be removed.", Game.Label("Toast"));
		AssertBoard("# 2 .", ". . .", ". . 4");
		Assert.Equal("10", Game.Label("StarPoints"));
	}

	[Fact]
	public void HammerApplyOnlyChecksTheStarPointsSoTheBackKeyCancelsForFree()
	{
		Save(Board(0, 0, "2 4 .", ". . .", ". . 8"));
		SaveStars(10);
		Start();

		Do("click GameManager.OnItem", "click ItemChoicePanel.OnHammer", "click ItemChoicePanel.OnHammerApply");
		Assert.Equal("10", Game.Label("StarPoints"));
		// After the back key cancels, a tap on the 8 must leave it in place.
		Do("escape", "tap 2 0");

		Assert.Equal("Canceled.", Game.Label("Toast"));
		AssertBoard("2 4 .", ". . .", ". . 8");
		Assert.Equal("10", Game.Label("StarPoints"));
		Assert.Equal(10, SavedStars());
	}

	[Theory]
	[InlineData(3, "Undo -2", "2 . .")]
	[InlineData(12, "Undo -10", "4 . .")]
	public void UndoStepsStayBetweenOneAndTenAndWithinTheHistory(int moves, string farthest, string topRow)
	{
		// Move i has 2 << i at top left (2, 4, 8 and so on), which tells the shown move. With 3
		// moves the farthest step is Undo -2, the first move's 2; with 12 the cap of 10 stops at
		// the second move's 4.
		var history = new HistoryData[moves];
		for (int i = 0; i < moves; i++)
			history[i] = Board(i, 0, (2 << i) + " . .", ". . .", ". . .");
		Save(history);
		Start();

		// The left arrow at one step stays there, and eleven right arrows push past both limits.
		Do("click GameManager.OnItem", "click HistoryChoicePanel.OnLeftArrow");
		Assert.Equal("Undo -1", Game.Label("UndoTitle"));
		for (int i = 0; i < 11; i++)
			Do("click HistoryChoicePanel.OnRightArrow");

		Assert.Equal(farthest, Game.Label("UndoTitle"));
		Assert.Equal(topRow, Rows(game.historyBoard)[0]);
	}
}
