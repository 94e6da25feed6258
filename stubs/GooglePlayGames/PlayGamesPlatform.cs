// Stand-in for the Google Play Games plugin (GooglePlayGames): the social platform behind Unity's
// Social API; the local user signs in at once, reports are kept and logged, nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public class LocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("[play games] signed in as Local user");
				if (callback != null) callback(true);
			}
		}

		readonly LocalUser user = new LocalUser();
		/// <summary>Every achievement report received while signed in, in order.</summary>
		public readonly List<KeyValuePair<string, double>> achievementReports = new List<KeyValuePair<string, double>>();
		/// <summary>The best score reported on each leaderboard.</summary>
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform platform = new PlayGamesPlatform();
			Social.Active = platform;
			return platform;
		}

		public LocalUser localUser { get { return user; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) {
				achievementReports.Add(new KeyValuePair<string, double>(achievementID, progress));
				Debug.Log("[play games] achievement " + achievementID + " " + progress + "%");
			}
			if (callback != null) callback(user.authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated) {
				long best;
				if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
				Debug.Log("[play games] score " + score + " on " + board);
			}
			if (callback != null) callback(user.authenticated);
		}

		public void ShowLeaderboardUI()
		{
			foreach (KeyValuePair<string, long> s in scores) {
				Debug.Log("[play games] leaderboard " + s.Key + ": " + s.Value);
			}
		}
	}
}
