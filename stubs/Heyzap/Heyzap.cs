// Stand-in for the Heyzap ad service: plain replacement that shows nothing. A fetched ad is
// available; a shown ad reports "show" and then "hide" to the display listener on the next two frames.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static bool GdprConsent;

        static HeyzapAds() { Engine.Resetting += () => GdprConsent = false; }

        public static void Start(string publisher_id, int options) => Console.WriteLine("Heyzap: start");

        public static void SetGdprConsent(bool isGdprConsentGiven)
        {
            GdprConsent = isGdprConsentGiven;
            Console.WriteLine("Heyzap: GDPR consent " + isGdprConsentGiven);
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static bool available;

        static HZIncentivizedAd() { Engine.Resetting += () => { listener = null; available = false; }; }

        public static void Fetch()
        {
            available = true;
            Console.WriteLine("Heyzap: fetch");
        }

        public static bool IsAvailable() => available;

        // Without a fetched ad the listener hears "failed" instead.
        public static void Show()
        {
            if (!available) { Report("failed", 1); return; }
            available = false;
            Report("show", 1);
            Report("hide", 2);
        }

        public static void SetDisplayListener(AdDisplayListener listener) => HZIncentivizedAd.listener = listener;

        static void Report(string state, int frames) => StandIns.Runner.Later(frames, () =>
        {
            Console.WriteLine("Heyzap: " + state);
            listener?.Invoke(state, "default");
        });
    }
}
