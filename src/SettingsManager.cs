/*
 * Runs the settings screen. On enable it reads saved options and sets each toggle button's state,
 * and its public handlers write options back to the save. Music and effects are stored as 0 or 100
 * and are also pushed to the sound engine as RTPC values, while vibrate and screenshake are stored
 * as booleans. DeleteSave and DeleteSaveDoubleCheck open popups 8 and 9 with prompt text. WipeSave
 * clears the save but carries the GDPR choice across, returns to the title state and makes
 * dependent managers pull their state again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Text versionText;
    [SerializeField] private RectTransform content;

    [Header("Button Controllers")]
    [SerializeField] private SettingsButtonController musicSettingButtonController;
    [SerializeField] private SettingsButtonController effectsSettingButtonController;
    [SerializeField] private SettingsButtonController vibrateSettingButtonController;
    [SerializeField] private SettingsButtonController screenshakeSettingButtonController;

    [Header("Bug Report Prompt")]
    [SerializeField][TextArea] private string bugFeedbackReportText;

    [Header("Delete Save Prompt")]
    [SerializeField][TextArea] private string deleteSaveText;
    [SerializeField][TextArea] private string deleteSaveDoubleCheckText;
    [SerializeField] private string bugFeedbackReportURL = "https://feedback.example/bug-report";

    private void Awake()
    {
        versionText.text = "v" + Application.version;
    }

    private void OnEnable()
    {
        // Scrolls the settings content back to the top each time the screen is shown.
        content.anchoredPosition = new Vector2(0, 0);
        // State 1 means any stored value below 100 and state 0 means full volume; a missing key
        // defaults to 100, giving state 0, and a stored 0 gives state 1.
        if (Singleton<ReadWriteSaveManager>.Instance.GetData("options_music", 100f) < 100f)
        {
            musicSettingButtonController.SetButtonState(1);
        }
        else
        {
            musicSettingButtonController.SetButtonState(0);
        }
        if (Singleton<ReadWriteSaveManager>.Instance.GetData("options_effects", 100f) < 100f)
        {
            effectsSettingButtonController.SetButtonState(1);
        }
        else
        {
            effectsSettingButtonController.SetButtonState(0);
        }
        // For the boolean options, true maps to 0 and false to 1, so state 0 means on for all four
        // buttons.
        if (Singleton<ReadWriteSaveManager>.Instance.GetData("options_vibrate", true))
        {
            vibrateSettingButtonController.SetButtonState(0);
        }
        else
        {
            vibrateSettingButtonController.SetButtonState(1);
        }
        if (Singleton<ReadWriteSaveManager>.Instance.GetData("options_screenshake", true))
        {
            screenshakeSettingButtonController.SetButtonState(0);
        }
        else
        {
            screenshakeSettingButtonController.SetButtonState(1);
        }
    }

    public void MusicVolumeMute()
    {
        // Applies the level to the sound engine now and saves it, so OnEnable and WipeSave can
        // restore it later.
        AkSoundEngine.SetRTPCValue("Ww_rtpc_mxSlide", 0f);
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_music", 0f);
    }

    public void MusicVolumeUnmute()
    {
        AkSoundEngine.SetRTPCValue("Ww_rtpc_mxSlide", 100f);
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_music", 100f);
    }

    public void EffectsVolumeMute()
    {
        AkSoundEngine.SetRTPCValue("Ww_rtpc_sfxSlide", 0f);
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_effects", 0f);
    }

    public void EffectsVolumeUnmute()
    {
        AkSoundEngine.SetRTPCValue("Ww_rtpc_sfxSlide", 100f);
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_effects", 100f);
    }

    public void VibrateOn()
    {
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_vibrate", true);
    }

    public void VibrateOff()
    {
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_vibrate", false);
    }

    public void ScreenshakeOn()
    {
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_screenshake", true);
    }

    public void ScreenshakeOff()
    {
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_screenshake", false);
    }

    public void DeleteSave()
    {
        var go = Singleton<PopupManager>.Instance.Open(8);
        // The object returned by Open must have a Text component, and this prompt text replaces
        // whatever Populate put there.
        go.GetComponent<Text>().text = deleteSaveText;
    }

    public void DeleteSaveDoubleCheck()
    {
        var go = Singleton<PopupManager>.Instance.Open(9);
        go.GetComponent<Text>().text = deleteSaveDoubleCheckText;
    }

    public void WipeSave()
    {
        // The GDPR choice is read before Wipe so it can be written back afterwards.
        var gdprStatus = Singleton<ReadWriteSaveManager>.Instance.GetData("options_gdpr", false);
        Singleton<ReadWriteSaveManager>.Instance.Wipe();
        Singleton<RestartManager>.Instance.ToState(StateUI.Title);
        StateManager.ChangeStateTitle(StateTitle.Title);
        // Volumes are read again after the wipe, with 100 as the default when the key is absent,
        // and reapplied to the sound engine.
        AkSoundEngine.SetRTPCValue("Ww_rtpc_mxSlide", Singleton<ReadWriteSaveManager>.Instance.GetData("options_music", 100f));
        AkSoundEngine.SetRTPCValue("Ww_rtpc_sfxSlide", Singleton<ReadWriteSaveManager>.Instance.GetData("options_effects", 100f));
        // options_gdpr_asked is set true after the wipe, next to the restored GDPR choice.
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr_asked", true);
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_gdpr", gdprStatus);
        // UpgradeManager and PlayableTutorialManager pull their state again after the wipe.
        Singleton<UpgradeManager>.Instance.Pull();
        Singleton<PlayableTutorialManager>.Instance.Pull();
    }

    public void PromptBugFeedbackReport()
    {
        var go = Singleton<PopupManager>.Instance.Open(3);
        go.GetComponent<Text>().text = bugFeedbackReportText;
        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
        AudioManager.RenderAudio();
    }

    public void OpenBugFeedbackReport()
    {
        // Opens the configured feedback address and then submits the achievement with progress
        // 100.
        Application.OpenURL(bugFeedbackReportURL);
        Singleton<SocialManager>.Instance.SubmitAchievement(100d, "ACHIEVEMENT_ID_PLACEHOLDER");
    }
}
