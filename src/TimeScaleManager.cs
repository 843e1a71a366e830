/*
 * Fades Time.timeScale to a target over a duration measured in real time, one coroutine at a time.
 * Starting a new fade stops the one in progress, and IsScalingTime stays true until a fade
 * finishes. A "reset" event snaps the scale back to 1.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TimeScaleManager : Singleton<TimeScaleManager>
{
    public bool IsScalingTime;       // Clear concurrent time scale changes

    private IEnumerator crMoveToTarget;     // Using coroutines for time scaling instead of tweens in case time scaling is needed before any tweens are created

    public TimeScaleManager() { }

    public void ScaleTime(float target, float fadeDuration)
    {
        if (crMoveToTarget != null)
        {
            StopCoroutine(crMoveToTarget);
        }

        IsScalingTime = true;
        // Starting from the current scale lets an interrupted fade continue from where it stopped.
        crMoveToTarget = ScaleTime(Time.timeScale, target, fadeDuration);
        StartCoroutine(crMoveToTarget);
    }
    private IEnumerator ScaleTime(float current, float target, float fadeDuration)
    {
        float startTime = Time.realtimeSinceStartup;
        float elapsed = 0;

        while (elapsed < fadeDuration)
        {
            Time.timeScale = Mathf.Lerp(current, target, (elapsed / fadeDuration));
            // Scaling fixedDeltaTime with timeScale keeps physics at 50 steps per real second: at
            // 0.5, each step is 0.01 scaled seconds.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            // Real time since the previous frame keeps the fade's length independent of the scale
            // it is changing.
            elapsed += Time.realtimeSinceStartup - startTime;
            startTime = Time.realtimeSinceStartup;

            yield return null;
        }

        Time.timeScale = target;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        IsScalingTime = false;
    }
    public void Reset()
    {
        // With a duration of 0 the loop never runs, so the scale becomes 1 during the
        // StartCoroutine call itself.
        ScaleTime(1, 0);
    }
    private void OnEnable()
    {
        EventsManager.StartListening("reset", Reset);
    }
    private void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
    }
}
