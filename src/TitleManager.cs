/*
 * Sets the title screen's play button, nemesis image, two text lines and their colors from the
 * TitleStage entry that matches StateManager.StateTitle. Refresh applies the first matching entry
 * and leaves everything unchanged when none matches. FillText turns each string into label text,
 * where a few keywords stand for the product name, the logo or the score in meters, and it also
 * decides whether the logo is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour
{
    [System.Serializable]
    public class TitleStage
    {
        public StateTitle StateTitle;
        public Sprite NemesisSprite;
        public Sprite PlayButtonSprite;
        public string FocusString;
        public string SubString;
        public bool mainColor;
    }

    [Header("Title Stages")]
    [SerializeField] private List<TitleStage> titleStages;

    [Header("Elements")]
    [SerializeField] private Image playButton;
    [SerializeField] private Image nemesisImage;
    [SerializeField] private Image logo;
    [SerializeField] private Text focusText;
    [SerializeField] private Text subText;

    [Header("Colors")]
    [SerializeField] private Color mainColor;
    [SerializeField] private Color mainColorOutline;
    [SerializeField] private Color secondaryColor;
    [SerializeField] private Color secondaryColorOutline;

    public void Refresh()
    {
        bool found = false;
        // The first pass only checks that a match exists, and the second applies the first match
        // found.
        for (int i = 0; i < titleStages.Count; i++)
        {
            if (titleStages[i].StateTitle == StateManager.StateTitle)
            {
                found = true;
                break;
            }
        }

        if (found)
        {
            for (int i = 0; i < titleStages.Count; i++)
            {
                if (titleStages[i].StateTitle == StateManager.StateTitle)
                {
                    playButton.sprite = titleStages[i].PlayButtonSprite;
                    nemesisImage.sprite = titleStages[i].NemesisSprite;
                    FillText(focusText, titleStages[i].FocusString);
                    FillText(subText, titleStages[i].SubString);
                    // Picks the main or secondary color pair for both texts, so each Text needs an
                    // Outline component.
                    if (titleStages[i].mainColor)
                    {
                        focusText.color = mainColor;
                        focusText.GetComponent<Outline>().effectColor = mainColorOutline;
                        subText.color = mainColor;
                        subText.GetComponent<Outline>().effectColor = mainColorOutline;
                    }
                    else
                    {
                        focusText.color = secondaryColor;
                        focusText.GetComponent<Outline>().effectColor = secondaryColorOutline;
                        subText.color = secondaryColor;
                        subText.GetComponent<Outline>().effectColor = secondaryColorOutline;
                    }
                    break;
                }
            }
        }
    }

    private void FillText(Text text, string input)
    {
        // Focus text is filled before sub text, so the sub string has the last say on the logo,
        // except that "" leaves it untouched; "!logo" then "" shows the logo, while "!logo" then
        // "Go" hides it.
        switch (input)
        {
            default:
                text.text = input;
                logo.gameObject.SetActive(false);
                break;
            case "":
                text.text = input;
                break;
            case "!name":
                text.text = Application.productName;
                logo.gameObject.SetActive(false);
                break;
            case "!logo":
                text.text = "";
                logo.gameObject.SetActive(true);
                break;
            case "!score":
                // Meters are floored before formatting, so 123.9 shows as "123m".
                text.text = Mathf.FloorToInt(Singleton<ProgressionManager>.Instance.meters).ToString() + "m";
                logo.gameObject.SetActive(false);
                break;
        }
    }
}
