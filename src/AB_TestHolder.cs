/*
 * Stores A/B test values read from the GameAnalytics command center and uses the tutorial variant
 * to choose which of two tutorial objects is active. Fetch runs each time the command center
 * updates. The shop popup and rating values are only stored here.
 */
using System;
using UnityEngine;

public class AB_TestHolder : Singleton<AB_TestHolder>
{
    [Header("AB Test Subjects")]
    public GameObject TutorialLong;
    public GameObject TutorialShort;

    [Header("AB Test Variables")]
    public string abTutorial = "long";
    public string abShopPopup = "true";
    public int abRatingUntil = 3;
    public int abRatingGems = 10;

    protected AB_TestHolder()
    {
    }

    void Start()
    {
        // Until the first update arrives, the fields keep their inspector values and neither
        // tutorial object is switched.
        GameAnalyticsSDK.GameAnalytics.OnCommandCenterUpdatedEvent += Fetch;
    }
    void Fetch()
    {
        abTutorial = GameAnalyticsSDK.GameAnalytics.GetCommandCenterValueAsString("ab_tutorial", "long");
        abShopPopup = GameAnalyticsSDK.GameAnalytics.GetCommandCenterValueAsString("ab_shopPopup", "true");

        // Convert.ToInt32 throws a FormatException if the remote string is not a whole number,
        // such as "3.5".
        abRatingUntil = System.Convert.ToInt32(GameAnalyticsSDK.GameAnalytics.GetCommandCenterValueAsString("ab_ratingUntil", "3"));
        abRatingGems = System.Convert.ToInt32(GameAnalyticsSDK.GameAnalytics.GetCommandCenterValueAsString("ab_ratingGems", "10"));
        testTutorial();
    }
    void testTutorial()
    {
        // Any value other than "long" or "short" leaves both tutorial objects in their current
        // state.
        if (abTutorial == "long")
        {
            TutorialLong.SetActive(true);
            TutorialShort.SetActive(false);
        }
        if (abTutorial == "short")
        {
            TutorialLong.SetActive(false);
            TutorialShort.SetActive(true);
        }
    }
}
