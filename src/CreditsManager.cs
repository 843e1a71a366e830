/*
 * Turns a text asset into formatted credits once at startup, then scrolls them upward each frame
 * in unscaled time. The first time the scroll reaches the end of the content, it reports a social
 * achievement. Scrolling can be paused from outside, and it restarts from the top whenever the
 * object is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreditsManager : MonoBehaviour
{
    private bool autoScrollPaused;

    [Header("Text File")]
    [SerializeField]
    private TextAsset creditsTextFile;

    [Header("References")]
    [SerializeField]
    private Text textUI;
    [SerializeField]
    private RectTransform content;

    private bool submitted;

    [Header("Properties")]
    [SerializeField]
    private float autoScrollSpeed = 0.1f;

    [Header("Formatting")]
    [SerializeField]
    private string headerTemplate = "<b>$text</b>";
    [SerializeField]
    private string nameTemplate = "<b>$text</b>";
    [SerializeField]
    private string normalTemplate = "$text";

    private void Awake()
    {
        textUI.text = Singleton<TextProcessorManager>.Instance.ProcessText(creditsTextFile.text, headerTemplate, nameTemplate, normalTemplate);
    }
    private void OnEnable()
    {
        // Clearing the flag lets each new showing submit the achievement again once it reaches the
        // end.
        submitted = false;

        content.anchoredPosition = new Vector2(0, 0);
    }
    private void Update()
    {
        if (content.anchoredPosition.y < content.sizeDelta.y)
        {
            // Speed scales with screen height: 0.1 on a 1080-pixel-high screen gives 108 units per
            // second, and unscaled time keeps it moving when the time scale is lowered.
            if (!autoScrollPaused) content.anchoredPosition = new Vector2(0, content.anchoredPosition.y + Time.unscaledDeltaTime * (autoScrollSpeed * Screen.height));
        }
        else
        {
            if (!submitted)
            {
                submitted = true;
                Debug.Log("Got the credits achievement!");
                Singleton<SocialManager>.Instance.SubmitAchievement(100, "YOUR_CREDITS_ACHIEVEMENT_ID");
            }
        }
    }
    public void PauseScrolling(bool paused)
    {
        autoScrollPaused = paused;
    }
}
