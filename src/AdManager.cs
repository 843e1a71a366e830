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
    /// Pauses all audio, including sounds not marked pausable, and stores the callback that Revive
    /// runs once the ad is hidden. Only Ad.Revive shows an ad.
    /// </summary>
    public void PlayRewardedAd(Ad type, System.Action adFinishedMethod)
    {
        AudioManager.MasterPauseSound();
        MethodReturnForAdFinish = adFinishedMethod;

        switch (type)
        {
            case Ad.Revive:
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
    /// Called for every display state the ad reports. Only "hide" resumes sound, runs the outcome
    /// and fetches the next ad so one is ready for the next request.
    /// </summary>
    public void CheckAdState(string state, string tag)
    {
        if (state.Equals("hide"))
        {
            AudioManager.MasterResumeSound();
            handleAdOutcome();
            HZIncentivizedAd.Fetch();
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
