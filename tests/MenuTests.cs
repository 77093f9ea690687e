/*
 * Covers the menu panels: restart with its yes and no, the pause panel's sound switch and rate
 * link, the mode panel and its kept choice, the back key, and the exit and ad buttons, each
 * checked through open panels, labels, printed output and saved files.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void RestartPopupNoKeepsTheGameAndYesStartsAFreshOne()
	{
		Save(Board(50, 0, "2 . .", ". . .", ". . 4"));
		Start();
		Do("click GameManager.OnRestartPopup");
		Assert.Equal("RestartPanel", Open());

		Do("click GameManager.OnRestartNo");
		Assert.Equal("", Open());
		AssertBoard("2 . .", ". . .", ". . 4");
		Assert.Equal("50", Game.Label("Score"));

		// A fresh game must hold exactly two tiles and a score of 0.
		Do("click GameManager.OnRestartPopup", "click GameManager.OnRestartYes");
		Assert.Equal("", Open());
		Assert.Equal(2, TileCount());
		Assert.Equal("0", Game.Label("Score"));
	}

	[Fact]
	public void PausePanelTurnsTheMoveSoundOffAndOnAndOpensTheRatePage()
	{
		Save(Board(0, 0, ". . 2", ". . .", ". . ."));
		Start();
		Do("click GameManager.OnPause");
		Assert.Equal("PausePanel", Open());

		Assert.Contains("open URL market://details?id=com.quaberel.unlimited2048", Output("click PausePanel.OpenUrlAppRate"));
		Do("click PausePanel.SoundOff");
		Assert.Contains("SoundEffect=0", SavedPrefs());
		// Escape closes the pause panel and the left swipe moves the 2, yet no move sound may
		// print.
		Assert.DoesNotContain("BlockMove", Output("escape", "left"));

		Do("escape", "set sound true");
		Assert.Contains("SoundEffect=1", SavedPrefs());
		Assert.Contains("[AudioSource] play BlockMove", Output("escape", "down"));
	}

	[Fact]
	public void ModePanelStartsAGameOfTheChosenModeAndKeepsItForNextTime()
	{
		Start();
		Do("click GameManager.OnModeSetting");
		Assert.Equal("PlayModePanel", Open());

		Do("set grid 5x5", "set mode STONE TILE", "set variant FROM +1", "click PlayModePanel.OnApplyModePopup");

		Assert.Equal("", Open());
		Assert.Equal("STONE TILE 5x5 FROM +1", Game.Label("ModeTitle"));
		// The stone mode's fresh game shows three tiles, one of them the stone (#).
		Assert.Equal(3, TileCount());
		Assert.Contains("#", string.Join(" ", Rows(game.board)));
		// Writes PlayerPrefs as on quit, so the second start reads the chosen mode back.
		UnityHost.Shutdown();
		Start();
		Assert.Equal("STONE TILE 5x5 FROM +1", Game.Label("ModeTitle"));
		Assert.Equal(5, Game.Grid(game.board).GetLength(0));
	}

	[Fact]
	public void BackKeyOpensAndClosesThePauseAndClosesTheOtherPanels()
	{
		Start();
		Do("escape");
		Assert.Equal("PausePanel", Open());
		Do("escape");
		Assert.Equal("", Open());

		// Each entry is a GameManager method, then the panels it opens, in scene order.
		foreach (string panel in new[] { "OnModeSetting PlayModePanel", "OnItem ItemChoicePanel HistoryChoicePanel", "OnAdPopup AdPopupPanel" })
		{
			Do("click GameManager." + panel.Split(' ', 2)[0]);
			Assert.Equal(panel.Split(' ', 2)[1], Open());
			Do("escape");
			Assert.Equal("", Open());
		}
	}

	[Fact]
	public void ExitSavesTheStarPointsAndQuits()
	{
		Start();

		// Exit must make Command return false and still write userdata.dat with a fresh start's 0
		// star points.
		Assert.False(game.Command("click GameManager.OnGameExit"));

		Assert.Equal(0, SavedStars());
	}

	[Fact]
	public void AdPopupPanelOpensAndCloses()
	{
		Start();

		Do("click GameManager.OnAdPopup");
		Assert.Equal("AdPopupPanel", Open());
		// The same button closes the panel it opened.
		Do("click GameManager.OnAdPopup");

		Assert.Equal("", Open());
	}
}
