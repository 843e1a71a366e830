/*
 * Toggles screen shake on and off. It flips the "options_screenshake" flag in
 * ReadWriteSaveManager, writes the save at once, and swaps the sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeButtonController : MonoBehaviour
{

    [SerializeField] private Sprite ShakeOnSprite;
    [SerializeField] private Sprite ShakeOffSprite;
    [SerializeField] private Image image;

    void Awake()
    {
        UpdateButton();
    }

    public void Toggle()
    {
        // A missing key reads as true, so the first toggle on a fresh save turns shake off.
        Singleton<ReadWriteSaveManager>.Instance.SetData("options_screenshake", !Singleton<ReadWriteSaveManager>.Instance.GetData("options_screenshake", true));
        Singleton<ReadWriteSaveManager>.Instance.Write();

        UpdateButton();

        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide", false);
        AudioManager.RenderAudio();
    }

    private void UpdateButton()
    {
        // This uses the same true default as Toggle, so an unsaved setting shows the on sprite.
        if(Singleton<ReadWriteSaveManager>.Instance.GetData("options_screenshake", true))
        {
            image.sprite = ShakeOnSprite;
        }
        else
        {
            image.sprite = ShakeOffSprite;
        }
    }
}
