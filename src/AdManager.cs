using System;
using UnityEngine;
using Heyzap;

public enum Ad
{
    Revive,
    DoubleGems
}

public class AdManager : Singleton<AdManager>
{
    private System.Action MethodReturnForAdFinish;
    private delegate void adDelegate();
    private adDelegate handleAdOutcome;
    private bool isAdPlayable;


    //code related to the heyzap ad manager
    protected AdManager() { }

    private void Awake()
    {
        HeyzapAds.SetGdprConsent(true);
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        HZIncentivizedAd.Fetch();
    }

    public bool TestForInternet()
    {
        isAdPlayable = true;
        if (!HZIncentivizedAd.IsAvailable())
        {
            return false;
        }

        return isAdPlayable;
    }

    /// <summary>
    /// Stores the callback that Revive runs once the ad is hidden. Only Ad.Revive shows an ad, and
    /// pauses all audio while it shows, including sounds not marked pausable.
    /// </summary>
    public void PlayRewardedAd(Ad type, System.Action adFinishedMethod)
    {
        MethodReturnForAdFinish = adFinishedMethod;

        switch (type)
        {
            case Ad.Revive:
                AudioManager.MasterPauseSound();
                handleAdOutcome = new adDelegate(Revive);

                HZIncentivizedAd.Show();
                HZIncentivizedAd.SetDisplayListener(CheckAdState);
                GameAnalyticsManager.GameAnalyticsDesignEvent("Ad:Revive");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called for every display state the ad reports. Only "hide" runs the outcome and fetches the
    /// next ad so one is ready for the next request; an ad that failed to show gives the sound back.
    /// </summary>
    public void CheckAdState(string state, string tag)
    {
        if (state.Equals("hide"))
        {
            AudioManager.MasterResumeSound();
            handleAdOutcome();
            HZIncentivizedAd.Fetch();
        }
        else if (state.Equals("failed"))
        {
            AudioManager.MasterResumeSound();
        }
    }

    public void Revive()
    {
        //tell payload to revive itself
        EventsManager.TriggerEvent("revive");
        //retake player control and continue game
        MethodReturnForAdFinish();
    }
}
