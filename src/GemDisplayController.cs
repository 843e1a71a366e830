/*
 * Mirrors the saved currency total into a text label each frame and calls UIManager.Pop on this
 * object's RectTransform whenever that total changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemDisplayController : MonoBehaviour {
    [SerializeField]
    Text text;
    RectTransform rectTransform;

    int lastAmount;

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update() {
        if (text) {
            text.text = Singleton<ReadWriteSaveManager>.Instance.GetData("stats_currency", 0).ToString();
            // lastAmount starts at zero, so a nonzero saved total also triggers Pop on the first
            // frame.
            if (lastAmount != Singleton<ReadWriteSaveManager>.Instance.GetData("stats_currency", 0)) {
                lastAmount = Singleton<ReadWriteSaveManager>.Instance.GetData("stats_currency", 0);
                Singleton<UIManager>.Instance.Pop(rectTransform);
            }
        }
    }
}
