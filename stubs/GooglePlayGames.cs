// Stand-in for the Google Play Games plug-in and its sign-in service (a sign-in service, not rebuilt):
// sign-in always succeeds; unlocked achievements and reported scores are kept in memory while signed
// in; the leaderboard and achievements screens print what it holds.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; }

		public bool authenticated { get; private set; }
		public readonly List<string> unlockedAchievements = new List<string>();
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		// A fresh platform for each start of the game.
		public static void Activate() { Instance = new PlayGamesPlatform(); }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}

		public void SignOut() { authenticated = false; }

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			if (authenticated && progress >= 100.0 && !unlockedAchievements.Contains(achievementId))
				unlockedAchievements.Add(achievementId);
			callback(authenticated);
		}

		public void ReportScore(long score, string leaderboardId, Action<bool> callback)
		{
			if (authenticated)
				scores[leaderboardId] = score;
			callback(authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = new List<IAchievement>();
			foreach (string id in unlockedAchievements)
				list.Add(new Achievement { id = id });
			callback(list.ToArray());
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Console.WriteLine("[Google Play] leaderboards:");
			foreach (var pair in scores)
				if (leaderboardId == null || leaderboardId == pair.Key)
					Console.WriteLine("  " + pair.Key + " " + pair.Value);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("[Google Play] achievements: " + string.Join(", ", unlockedAchievements));
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public bool completed { get { return true; } }
		}
	}
}
