/*
 * Shows the run distance in whole meters while travelling and a fixed placeholder during battle,
 * calling UIManager.Pop when it switches between them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetersDisplayController : MonoBehaviour {
    Text text;

    [SerializeField]
    string bossText = "???m";

    void Awake() {
        text = GetComponent<Text>();
    }

    void Update() {
        if (text) {
            if (StateManager.StateRun == StateRun.Travel) {
                // Still holding the placeholder marks the first Travel frame after a battle, so
                // Pop fires once on return.
                if(text.text == bossText) {
                    Singleton<UIManager>.Instance.Pop(text.rectTransform);
                }
                // Meters are floored, so 12.7 displays as "12m".
                text.text = Mathf.FloorToInt(Singleton<ProgressionManager>.Instance.meters).ToString()  + "m";
            } else if (StateManager.StateRun == StateRun.Battle && text.text != bossText) {
                text.text = bossText;
                Singleton<UIManager>.Instance.Pop(text.rectTransform);
            }
        }
    }
}
