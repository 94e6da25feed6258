// Stand-in for the Unity engine (UnityEngine): the Social API; the Google Play Games stand-in sets Social.Active.
using System;
using GooglePlayGames;

namespace UnityEngine
{
	public static class Social
	{
		public static PlayGamesPlatform Active { get; set; }
		public static PlayGamesPlatform.LocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
