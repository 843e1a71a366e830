// Stand-in for the Google Play Games sign-in service (GooglePlayGames): plain replacement that
// becomes the active social platform. Sign-in succeeds locally; reports (scores, achievements,
// UI shown) are logged and kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }
        public static readonly List<string> Reports = new List<string>();   // e.g. "ReportScore 123 YOUR_LEADERBOARD_ID"

        static PlayGamesPlatform() { Engine.Resetting += () => { instance = null; Reports.Clear(); }; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored and a fresh platform replaces any earlier one, unlike the
        /// plugin, which sets the platform up from the configuration it is given.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser => user;

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) =>
            Report($"IncrementAchievement {achievementID} {steps}", callback);

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Report(FormattableString.Invariant($"ReportProgress {achievementID} {progress}"), callback);

        public void ReportScore(long score, string board, Action<bool> callback) => Report($"ReportScore {score} {board}", callback);

        public void ShowAchievementsUI() => Report("ShowAchievementsUI", null);

        public void ShowLeaderboardUI() => Report("ShowLeaderboardUI", null);

        // Reports fail (callback false) when not signed in.
        void Report(string what, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok) Reports.Add(what);
            Console.WriteLine("PlayGames: " + what + (ok ? "" : " (not signed in)"));
            callback?.Invoke(ok);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in succeeds at once with no prompt, unlike the real service, where it can fail
            // or be cancelled and the callback then gets false.
            authenticated = true;
            Console.WriteLine("PlayGames: signed in");
            callback?.Invoke(true);
        }
    }
}
