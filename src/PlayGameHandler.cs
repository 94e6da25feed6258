/*
 * Lazily created, scene-surviving singleton that connects the game to Google Play Games through
 * Unity's Social API. Init activates the Play Games platform once. ShowLeaderboardOrInit signs the
 * user in if needed, then replays locally recorded achievements and best scores before opening the
 * leaderboard UI. Score and progress reports are sent only while the user is authenticated, so
 * PlayerPrefs holds the values that are replayed after a later sign-in.
 */
using UnityEngine;
using GooglePlayGames;

public class PlayGameHandler : MonoBehaviour
{		
	private PlayGameHandler ()
	{		
	}
	
	private static PlayGameHandler mInstance;
	
	/// <summary>
	/// On first access this creates a GameObject named PlayGame holding the component and keeps it
	/// across scene loads, so every later access returns that same instance.
	/// </summary>
	public static PlayGameHandler GetInstance {
		get {
			if (mInstance == null) {
				GameObject go = new GameObject();
				go.name = "PlayGame";
				mInstance = go.AddComponent<PlayGameHandler>();
				DontDestroyOnLoad(go);
			}
			return mInstance;
		}
	}
	
	/// <summary>
	/// Guards Init so PlayGamesPlatform.Activate runs at most once per instance.
	/// </summary>
	bool inited;
	public void Init()
	{
		if (!inited) {
			inited = true;
			PlayGamesPlatform.Activate();
		}
	}

    public void ShowLeaderboardOrInit()
    {
        // authenticate user:
        if (!Social.localUser.authenticated) {
            Debug.Log("Authenticating...");
            // The callback runs when sign-in finishes; on failure nothing is shown, only a log
            // line.
            Social.localUser.Authenticate((bool success) => {
                if (success) {
                    Debug.Log("Successfully authenticated");

                    // A PlayerPrefs key named after an achievement id exists once
                    // UserManager.GetAchievement has recorded it, so every achievement earned
                    // while signed out is reported now at full progress.
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_01")) ReportProgress("ACHIEVEMENT_ID_01", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_02")) ReportProgress("ACHIEVEMENT_ID_02", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_03")) ReportProgress("ACHIEVEMENT_ID_03", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_04")) ReportProgress("ACHIEVEMENT_ID_04", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_05")) ReportProgress("ACHIEVEMENT_ID_05", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_06")) ReportProgress("ACHIEVEMENT_ID_06", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_07")) ReportProgress("ACHIEVEMENT_ID_07", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_08")) ReportProgress("ACHIEVEMENT_ID_08", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_09")) ReportProgress("ACHIEVEMENT_ID_09", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_10")) ReportProgress("ACHIEVEMENT_ID_10", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_11")) ReportProgress("ACHIEVEMENT_ID_11", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_12")) ReportProgress("ACHIEVEMENT_ID_12", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_13")) ReportProgress("ACHIEVEMENT_ID_13", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_14")) ReportProgress("ACHIEVEMENT_ID_14", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_15")) ReportProgress("ACHIEVEMENT_ID_15", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_16")) ReportProgress("ACHIEVEMENT_ID_16", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_17")) ReportProgress("ACHIEVEMENT_ID_17", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_18")) ReportProgress("ACHIEVEMENT_ID_18", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_19")) ReportProgress("ACHIEVEMENT_ID_19", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_20")) ReportProgress("ACHIEVEMENT_ID_20", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_21")) ReportProgress("ACHIEVEMENT_ID_21", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_22")) ReportProgress("ACHIEVEMENT_ID_22", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_23")) ReportProgress("ACHIEVEMENT_ID_23", 100);
                    if (PlayerPrefs.HasKey("ACHIEVEMENT_ID_24")) ReportProgress("ACHIEVEMENT_ID_24", 100);

                    // Passing zeros never lowers a stored best, so this re-sends the stored best
                    // of each of the three leaderboards.
                    UpdateMaxValueToScoreLoaded(0, 0, 0);

                    ShowLeaderboard();
                } else {
                    Debug.Log("Authentication failed.");
                }
            });
        } else {
            ShowLeaderboard();
        }
    }

    void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }
    
    public void UpdateMaxValueToScoreLoaded(int hp, int atk, int def)
    {
        UpdateMaxValueToScoreLoaded("LEADERBOARD_ID_HP", hp);
        UpdateMaxValueToScoreLoaded("LEADERBOARD_ID_ATK", atk);
        UpdateMaxValueToScoreLoaded("LEADERBOARD_ID_DEF", def);
    }
    
    /// <summary>
    /// Keeps the larger of checkVal and the value stored under the leaderboard id, stores it back
    /// and reports it. For example, stored 120 with checkVal 90 keeps and reports 120, while
    /// checkVal 150 stores and reports 150. A key not yet present simply takes checkVal.
    /// </summary>
    void UpdateMaxValueToScoreLoaded(string id, int checkVal)
    {
        int newVal = checkVal;
        if (PlayerPrefs.HasKey(id)) {
            int oldVal = PlayerPrefs.GetInt(id);
            if (newVal <= oldVal) {
                newVal = oldVal;
            }
        }        
        PlayerPrefs.SetInt(id, newVal);
        GetInstance.ReportScore(id, newVal);
    }
    
    public void ReportScore(string leaderboardId, long score)
    {
        // Reports made while signed out are dropped without logging; the best value kept in
        // PlayerPrefs is what gets resent after sign-in.
        if (Social.localUser.authenticated) {
            Debug.Log("****Start ReportScore, " + leaderboardId);
            Social.ReportScore(score, leaderboardId, HandleScoreReported);
        }
    }

    public void HandleScoreReported(bool success)
    {
        Debug.Log("*** HandleScoreReported: success = " + success);
    }

    public void ReportProgress(string achievementId, double progress)
    {
        // Dropped silently when signed out; UserManager.GetAchievement still marks the id in
        // PlayerPrefs, so the authentication callback above resends it.
        if (Social.localUser.authenticated) {
            Debug.Log("*** Start ReportProgress");
            Social.ReportProgress(achievementId, progress, HandleProgressReported);
        }
    }

    void HandleProgressReported(bool success)
    {
        Debug.Log("*** HandleProgressReported: success = " + success);
    }
}
