/*
 * Writes the saved high score, followed by "m", into this object's Text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighestMeterDisplayController : MonoBehaviour
{
    Text text;

    void Awake() {
        text = GetComponent<Text>();
    }

    void Update() {
        if(text) {
            text.text = Singleton<ReadWriteSaveManager>.Instance.GetData("stats_score_high", 0).ToString() + "m";
        }
    }
}
