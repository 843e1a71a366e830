/*
 * Gates analytics start-up on a saved GDPR consent flag and mirrors that flag to the ads SDK.
 * Start initializes analytics if consent is stored; otherwise it shows the consent popup once,
 * tracked by a second "asked" flag. AcceptGDPR, DeclineGDPR and RestartGDPR then update both
 * flags. The static wrappers pass design and progression events to the GameAnalytics SDK
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class GameAnalyticsManager : MonoBehaviour {

    [Header("Privacy Policy")]
    [SerializeField, TextArea]
    private string privacyPolicyPrompt;
    [SerializeField]
    private string privacyPolicyLink;

    [Header("GDPR")]
    [SerializeField]
    private TextAsset gdprTextFile;
    [SerializeField, TextArea]
    private string gdprDeclineRestartPrompt;

    void Start()
    {
        if (Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr", false))
        {
            Debug.Log("We have GDPR consent.");
            Initialize();
        }
        else
        {
            Debug.Log("We do not have GDPR consent.");
            // A stored decline leaves the asked flag true, so the popup is not shown again and
            // analytics stays off.
            if (!Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr_asked", false))
            {
                Debug.Log("Asking for GDPR consent.");
                PromptGDPR();
            }
        }

        // Runs on both branches, so the ads SDK gets the stored consent on every start, or false
        // when nothing is saved.
        Heyzap.HeyzapAds.SetGdprConsent(Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr", false));
    }

    // Initialize the GameAnalytics SDK
    public void Initialize()
    {
        GameAnalytics.Initialize();
    }

    // Send a custom design event with or without an event value
    public static void GameAnalyticsDesignEvent(string eventName, float eventValue)
    {
        GameAnalytics.NewDesignEvent(eventName, eventValue);
    }

    public static void GameAnalyticsDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    // Send a custom progression event with a progression status, progression names, and a score
    public static void GameAnalyticsProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
    {
        GameAnalytics.NewProgressionEvent(progressionStatus, progression01, progression02, progression03, score);
    }

    public static void GameAnalyticsProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
    {
        GameAnalytics.NewProgressionEvent(progressionStatus, progression01, progression02, score);
    }

    public static void GameAnalyticsProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
    {
        GameAnalytics.NewProgressionEvent(progressionStatus, progression01, score);
    }

    public void PromptGDPR()
    {
        GameObject go = PopupManager.Instance.Open(1);
        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide", gameObject);
        AudioManager.RenderAudio();
        // If popup 1 has no Text component, the popup still opens but keeps its own text.
        if (go.GetComponent<Text>())
        {
            go.GetComponent<Text>().text = privacyPolicyPrompt;
        }
    }

    public void AcceptGDPR()
    {
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr", true);
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr_asked", true);
        // Write is called before Initialize, so the flags are saved before analytics starts.
        Singleton<ReadWriteSaveManager>.Instance.Write();

        Initialize();
        Heyzap.HeyzapAds.SetGdprConsent(Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr", false));
    }

    public void DeclineGDPR()
    {
        // If consent is already stored, Start or AcceptGDPR has already initialized analytics this
        // run, so instead of recording a decline it opens popup 2 with the restart prompt.
        if (!Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr", false))
        {
            Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr", false);
            Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr_asked", true);
            Singleton<ReadWriteSaveManager>.Instance.Write();

            Heyzap.HeyzapAds.SetGdprConsent(Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr", false));

            Singleton<PopupManager>.Instance.Close(1, false);
        }
        else
        {
            GameObject go = Singleton<PopupManager>.Instance.Open(2);
            go.GetComponent<Text>().text = gdprDeclineRestartPrompt;
        }
    }

    public void RestartGDPR()
    {
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr", false, true);
        // On the next launch, with the flag saved as false, Start skips Initialize. The asked flag
        // set when consent was accepted stays true, so the consent popup is not offered again.
        Application.Quit();
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL(privacyPolicyLink);
    }

}
