/*
 * Shows ProgressionManager meters on a scrollbar every frame, offset by BattleManager's
 * nemesisDefeatCount: 150 meters with 1 defeat gives 0.5. While meterReset is set, the bar instead
 * drains 0.01 per frame, a rate that depends on frame rate, until it reaches that target, then
 * follows it directly again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressionBarController : MonoBehaviour
{
    [SerializeField] private Scrollbar progressBar;
    private float meterCorrection;

    public bool meterReset;
    //Set when the Nemesis is defeated, to drain the progress bar

    private void Update()
    {
        if (progressBar)
        {
            var meter = ProgressionManager.Instance.meters / 100f;

            if (meterReset)
            {
                progressBar.value -= 0.01f;

                if (progressBar.value <= meter - BattleManager.Instance.nemesisDefeatCount)
                {
                    meterReset = false;
                }
            }
            else
            {
                progressBar.value = meter - BattleManager.Instance.nemesisDefeatCount;
            }
        }
    }
}
