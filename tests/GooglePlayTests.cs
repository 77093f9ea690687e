/*
 * Drives the Google Play buttons through one saved game: the pause panel's button toggles sign-in
 * and saves it as GPGSLogin, and a merging swipe must unlock achievements and post scores to
 * PlayGamesPlatform, which the leaderboard and achievement buttons then print.
 */
using GooglePlayGames;
using Xunit;

public class GooglePlayTests : GameTest
{
	[Fact]
	public void GooglePlaySignsInAndOutReportsPlayAndShowsTheBoards()
	{
		// The left swipe merges 256 256 into 512, so the score goes 1000 + 512 = 1512, past 500,
		// and 512 becomes the highest number.
		SaveLastRow("256 256 32", 1000);
		Start();
		Assert.True(PlayGamesPlatform.Instance.authenticated);
		Do("click GameManager.OnPause");
		Assert.Equal("LogOut", Game.Label("GooglePlayStatus"));

		Do("click PausePanel.OnGooglePlay");
		Assert.Equal("LogIn", Game.Label("GooglePlayStatus"));
		Assert.Contains("GPGSLogin=0", SavedPrefs());
		Assert.False(PlayGamesPlatform.Instance.authenticated);
		Do("click PausePanel.OnGooglePlay");
		Assert.Equal("LogOut", Game.Label("GooglePlayStatus"));
		Assert.Contains("GPGSLogin=1", SavedPrefs());

		// The third click signs out again; the leaderboard button must then print no board, yet
		// leave the player signed in.
		Do("click PausePanel.OnGooglePlay", "escape");
		Assert.DoesNotContain("[Google Play]", Output("click GameManager.OnLeaderBoardOpen"));
		Assert.True(PlayGamesPlatform.Instance.authenticated);

		Do("left");
		Assert.Contains("YOUR_ACHIEVEMENT_ID_512_TILE", PlayGamesPlatform.Instance.unlockedAchievements);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_500_SCORE", PlayGamesPlatform.Instance.unlockedAchievements);
		Assert.Equal(1512, PlayGamesPlatform.Instance.scores["YOUR_LEADERBOARD_ID_BEST_SCORE"]);
		Assert.Equal(512, PlayGamesPlatform.Instance.scores["YOUR_LEADERBOARD_ID_HIGHEST_NUMBER"]);
		string screens = Output("click GameManager.OnLeaderBoardOpen", "click GameManager.OnArchiveBoardOpen");
		Assert.Contains("YOUR_LEADERBOARD_ID_HIGHEST_NUMBER 512", screens);
		Assert.Contains("[Google Play] achievements: YOUR_ACHIEVEMENT_ID_512_TILE", screens);
	}
}
