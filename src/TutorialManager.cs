/*
 * Steps through a list of tutorial chunks, each one a panel image and a text. OnEnable starts at
 * the first chunk, and Back and Next move one step at a time. When Next goes past the last chunk
 * it changes the UI state instead of showing more: to Title when the run state is PlayTutorial,
 * and to Pause otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    [System.Serializable]
    public class TutorialChunk
    {
        public Sprite TutorialPanel;
        public string TutorialText;
    }

    [Header("Chunks")]
    [SerializeField] private List<TutorialChunk> tutorialChunks;

    [Header("References")]
    [SerializeField] private Image panel;
    [SerializeField] private Text hudText;
    [SerializeField] private RectTransform continueButton;
    [SerializeField] private ButtonController backButton;

    private int currentChunk;

    private void OnEnable()
    {
        currentChunk = 0;
        Refresh(false);
    }

    private void Refresh(bool pop)
    {
        // Reads by index, so tutorialChunks must be non-empty for the first chunk shown by
        // OnEnable.
        panel.sprite = tutorialChunks[currentChunk].TutorialPanel;
        hudText.text = tutorialChunks[currentChunk].TutorialText;
        // The back button is disabled on the first chunk, and Back also guards against going below
        // zero.
        if (currentChunk == 0)
        {
            backButton.Interactable = false;
        }
        else
        {
            backButton.Interactable = true;
        }
        if (pop)
        {
            Singleton<UIManager>.Instance.Pop(panel.rectTransform);
            Singleton<UIManager>.Instance.Pop(hudText.rectTransform);
        }
    }

    public void Back()
    {
        if (currentChunk > 0)
        {
            currentChunk--;
            Refresh(true);
            AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
            AudioManager.RenderAudio();
        }
    }

    public void Next()
    {
        currentChunk++;
        // currentChunk stays at Count after the screen is left, and OnEnable resets it to 0 the
        // next time it is shown.
        if (currentChunk >= tutorialChunks.Count)
        {
            if (StateManager.StateRun == StateRun.PlayTutorial)
            {
                StateManager.ChangeStateUI(StateUI.Title, UpdateMode.Gradual);
            }
            else
            {
                StateManager.ChangeStateUI(StateUI.Pause, UpdateMode.Gradual);
            }
            AudioManager.PlaySound("sfx_ui_mnu_screenSlide");
        }
        else
        {
            Refresh(true);
        }
        // Runs in both branches, so leaving the tutorial plays the slide sound and the click
        // sound.
        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
        AudioManager.RenderAudio();
    }
}
