/*
 * Toggles vibration on and off. It flips the "options_vibrate" flag in ReadWriteSaveManager,
 * writes the save at once, and swaps the sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class VibrateButtonController : MonoBehaviour
{

    [SerializeField] private Sprite VibrateOnSprite;
    [SerializeField] private Sprite VibrateOffSprite;
    [SerializeField] private Image image;

    void Awake()
    {
        UpdateButton();
    }

    public void Toggle()
    {
        // A missing key reads as true, so the first toggle on a fresh save turns vibration off.
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_vibrate", !Singleton<ReadWriteSaveManager>.Instance.GetData("options_vibrate", true));
        Singleton<ReadWriteSaveManager>.Instance.Write();

        UpdateButton();

        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide", false);
        AudioManager.RenderAudio();
    }

    private void UpdateButton()
    {
        // This uses the same true default as Toggle, so an unsaved setting shows the on sprite.
        if(Singleton<ReadWriteSaveManager>.Instance.GetData("options_vibrate", true))
        {
            image.sprite = VibrateOnSprite;
        }
        else
        {
            image.sprite = VibrateOffSprite;
        }
    }
}
