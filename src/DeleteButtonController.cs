/*
 * Asks for a repeated press before wiping the save. The button must be pressed amountOfPresses
 * times, and it shows the remaining count, before SettingsManager.WipeSave runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteButtonController : MonoBehaviour
{
    [SerializeField] private Sprite buttonIcon;
    [SerializeField] private Sprite buttonBlank;
    [SerializeField] private Text counterText;
    [SerializeField] private Image buttonImage;
    [SerializeField] private SettingsManager settingsManager;
    [SerializeField] private int amountOfPresses = 3;

    /// <summary>
    /// Presses remaining. It is reset from amountOfPresses in OnEnable, so disabling and
    /// re-enabling the button restarts the countdown.
    /// </summary>
    private int counter = 3;

    private void OnEnable()
    {
        counter = amountOfPresses;
        UpdateButton();
    }

    public void TickToDeath()
    {
        // With amountOfPresses 3, the first two presses take counter from 3 to 2 to 1, and the
        // third press finds 1 and wipes. The counter is not reset afterwards, so further presses
        // wipe again until the button is re-enabled.
        if(counter <= 1)
        {
            Delete();

            AudioManager.PlaySound("sfx_ui_mnu_screenSlide", false);
            AudioManager.PlaySound("ww_resume", false);
            AudioManager.ChangeState("Ww_sta_music", "Ww_sta_music_menu");
        }
        else
        {
            counter--;
        }

        UpdateButton();
        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide", false);
        AudioManager.RenderAudio();
    }

    private void UpdateButton()
    {
        // The icon appears only at the untouched full count; during the countdown, the blank
        // sprite shows the remaining number.
        if (counter != amountOfPresses)
        {
            buttonImage.sprite = buttonBlank;
            counterText.text = counter.ToString();
        }
        else
        {
            buttonImage.sprite = buttonIcon;
            counterText.text = string.Empty;
        }
    }

    public void Delete()
    {
        settingsManager.WipeSave();
    }
}
