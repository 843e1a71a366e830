/*
 * Connects to Google Play Games on load and wraps the Unity Social API for leaderboards, scores
 * and achievements. Each call that reaches the service first checks that the local user is
 * authenticated. ShowLeaderBoards and ShowAchivements retry sign-in when the user is not
 * authenticated, while score uploads are skipped. ProgressionManager passes run distances in
 * through ReportDistanceRun, which turns them into achievement submissions.
 */
using UnityEngine;

public class SocialManager : Singleton<SocialManager> 
{
	protected SocialManager() { }

	public const string Killed_Auster = "I killed him";

	void Awake () 
    {
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config =
                new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();

        Authenticate();
	}

	void Authenticate () {
		GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate((bool success) => {
            Verify(success);
        });
	}

    /// <summary>
    /// Starts a new sign-in when the user is unauthenticated but still returns false, so the
    /// caller's UI request is dropped and has to be repeated after sign-in completes.
    /// </summary>
    bool CheckAuth()
    {
        if (Social.localUser.authenticated) {
            return true;
        }
        Authenticate();
        return false;
    }

	public void ShowLeaderBoards () 
    {
        if (CheckAuth()) {
            Social.ShowLeaderboardUI();
        }
	}

	public void ShowAchivements () 
    {
        if (CheckAuth()) {
            Social.ShowAchievementsUI();
        }
	}

	public void UploadScore (float score, string leaderboard) 
    {
        if (Social.localUser.authenticated)
        {
            // The cast truncates the score, e.g. 312.8 meters is reported as 312.
            Social.ReportScore((long) score, leaderboard, (bool success) => { Verify(success); });
        }
	}

	/// <summary>
	/// The kill count is saved locally even when offline, before the authentication check. Online,
	/// the same kill increments four counters and reports 100 on a separate achievement. Progress
	/// is truncated to int in both paths.
	/// </summary>
	public void SubmitAchievement (double progress, string achievement) 
    {
        if (achievement == Killed_Auster) {
            Singleton<ReadWriteSaveManager>.Instance.SetData("stats_auster_kills", Singleton<ReadWriteSaveManager>.Instance.GetData("stats_auster_kills", 0) + (int) progress);
        }
        if (Social.localUser.authenticated) {
            if (achievement == Killed_Auster) {
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_KILLS_ACHIEVEMENT_ID_1", (int) progress, (bool success) => { Verify(success); });
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_KILLS_ACHIEVEMENT_ID_2", (int) progress, (bool success) => { Verify(success); });
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_KILLS_ACHIEVEMENT_ID_3", (int) progress, (bool success) => { Verify(success); });
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("YOUR_KILLS_ACHIEVEMENT_ID_4", (int) progress, (bool success) => { Verify(success); });
                Social.ReportProgress("YOUR_FIRST_KILL_ACHIEVEMENT_ID", 100, (bool success) => { Verify(success); });
            } else {
                Social.ReportProgress(achievement, progress, (bool success) => { Verify(success); });
            }
        }
	}

	/// <summary>
	/// Shared callback for sign-in and for each report; it only logs the result and retries
	/// nothing.
	/// </summary>
	void Verify (bool success) {
		Debug.Log(success ? "Player's account authenticated successfully" : "Failed to authenticate player's account");
	}

    /// <summary>
    /// Each threshold is checked on its own, so one run reports every tier it passed: 250 meters
    /// submits the first two.
    /// </summary>
    internal void ReportDistanceRun(float meters)
    {
        if (meters >= 99)
        {
            SubmitAchievement(100, "YOUR_DISTANCE_ACHIEVEMENT_ID_1");
        }

        if (meters >= 199)
        {
            SubmitAchievement(100, "YOUR_DISTANCE_ACHIEVEMENT_ID_2");
        }

        if (meters >= 499)
        {
            SubmitAchievement(100, "YOUR_DISTANCE_ACHIEVEMENT_ID_3");
        }

        if (meters >= 1000)
        {
            SubmitAchievement(100, "YOUR_DISTANCE_ACHIEVEMENT_ID_4");
        }
    }
}
