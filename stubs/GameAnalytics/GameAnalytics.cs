// Stand-in for the GameAnalytics service (GameAnalyticsSDK): plain replacement that sends nothing.
// Events are logged once initialized; remote (command center) values come from the
// environment variable GA_COMMAND_CENTER, e.g. "ab_tutorial=short;ab_ratingUntil=5", read at
// Initialize, and OnCommandCenterUpdatedEvent fires on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Only Start and Fail are defined here. GameAnalytics also has Undefined (0) and Complete (2).
    /// </summary>
    public enum GAProgressionStatus { Start = 1, Fail = 3 }

    public static class GameAnalytics
    {
        public static event Action OnCommandCenterUpdatedEvent;

        public static bool Initialized;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static GameAnalytics()
        {
            Engine.Resetting += () => { Initialized = false; values.Clear(); OnCommandCenterUpdatedEvent = null; };
        }

        public static void Initialize()
        {
            Initialized = true;
            values.Clear();
            foreach (var pair in (Environment.GetEnvironmentVariable("GA_COMMAND_CENTER") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                values[kv[0].Trim()] = kv.Length > 1 ? kv[1].Trim() : "";
            }
            Console.WriteLine("GameAnalytics: initialize");
            StandIns.Runner.Later(1, () =>
            {
                Console.WriteLine("GameAnalytics: command center updated");
                OnCommandCenterUpdatedEvent?.Invoke();
            });
        }

        public static string GetCommandCenterValueAsString(string key, string defaultValue) =>
            values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void NewDesignEvent(string eventName) => Send("design " + eventName);

        public static void NewDesignEvent(string eventName, float eventValue) => Send(FormattableString.Invariant($"design {eventName} {eventValue}"));

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Send($"progression {progressionStatus} {progression01} {score}");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score) =>
            Send($"progression {progressionStatus} {progression01}:{progression02} {score}");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score) =>
            Send($"progression {progressionStatus} {progression01}:{progression02}:{progression03} {score}");

        // Events before Initialize are dropped, as the service drops them.
        static void Send(string evt)
        {
            Console.WriteLine("GameAnalytics: " + (Initialized ? "" : "dropped, not initialized: ") + evt);
        }
    }
}
