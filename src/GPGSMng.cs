/*
 * Passes sign-in, achievement and leaderboard calls through to PlayGamesPlatform.Instance and
 * hands each result to the caller's callback. bLogin records whether the player is signed in:
 * InitializeGPGS and LogoutGPGS clear it, and each Authenticate result sets it before the callback
 * runs.
 */
using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPGSMng : Singleton<GPGSMng> {
	public bool bLogin { get; private set; }

	public void InitializeGPGS()
	{
		bLogin = false;
		PlayGamesPlatform.Activate();
	}

	public void LoginGPGS(Action<bool> callback)
	{
		PlayGamesPlatform.Instance.Authenticate((bool success) => {
			bLogin = success;
			callback(success);
		});
	}

	public void LogoutGPGS()
	{
		PlayGamesPlatform.Instance.SignOut();
		bLogin = false;
	}

	public void LoadAchievements(Action<IAchievement[]> callback)
	{
		PlayGamesPlatform.Instance.LoadAchievements(callback);
	}

	// Unlocks the achievement.
	public void SetAchievementBoard(string achievement_id, Action<bool> callback)
	{
		PlayGamesPlatform.Instance.ReportProgress(achievement_id, 100.0, callback);
	}

	public void SetLeaderBoard(string leaderboard_id, long score, Action<bool> callback)
	{
		// ReportScore takes the score before the leaderboard id, the reverse of this method's
		// parameters.
		PlayGamesPlatform.Instance.ReportScore(score, leaderboard_id, callback);
	}

	// A null id opens every leaderboard.
	public void OpenLeaderBoard(string leaderboard_id)
	{
		PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboard_id);
	}

	public void OpenAchievementBoard()
	{
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}
}
