/*
 * Shows a text asset in a popup, formatted by TextProcessorManager with the header, sub-header and
 * normal templates, where $text marks the inserted text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPopupController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Text text;
    public RectTransform Content;

    [Header("Formatting")]
    [SerializeField] private string headerTemplate = "<b>$text</b>";
    [SerializeField] private string subHeaderTemplate = "<b>$text</b>";
    [SerializeField] private string normalTemplate = "$text";

    public void Refresh(TextAsset textFile)
    {
        text.text = TextProcessorManager.Instance.ProcessText(textFile.text, headerTemplate, subHeaderTemplate, normalTemplate);

        // Zeroing anchoredPosition keeps newly loaded text from appearing at the previous scroll
        // offset.
        Content.anchoredPosition = new Vector2(0f, 0f);
    }
}
