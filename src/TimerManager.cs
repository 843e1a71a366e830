using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class TimerManager : Singleton<TimerManager>
{
    private Dictionary<string, Stopwatch> timers;

    /// <summary>
    /// Private use only; the instance comes from Singleton.
    /// </summary>
    protected TimerManager() { } // guarantee this will be always a singleton only - can't use the constructor!

    private void Awake()
    {
        timers = new Dictionary<string, Stopwatch>();
    }
    public void StartTimer(string name)
    {
        // Starting an existing name restarts it from zero instead of adding a second timer.
        if (timers.ContainsKey(name) == false)
        {
            timers.Add(name, Stopwatch.StartNew());
        }
        else
        {
            Stopwatch watch;
            timers.TryGetValue(name, out watch);
            watch.Reset();
            watch.Start();
        }
    }
    /// <summary>
    /// Running timers pause and paused timers resume; an unknown name only logs a warning.
    /// </summary>
    public void TogglePause(string name)
    {
        if (timers.ContainsKey(name))
        {
            Stopwatch watch;
            timers.TryGetValue(name, out watch);

            if (watch.IsRunning) watch.Stop();
            else watch.Start();
        }
        else
        {
            UnityEngine.Debug.LogWarning("Timer could not be found");
        }
    }
    /// <summary>
    /// Stops the given timer and returns the time elapsed in milliseconds.
    /// </summary>
    /// <param name="name">Name of the timer.</param>
    /// <returns>If timer exists, time in ms. If timer isn't found, returns -1f.</returns>
    public float Stop(string name)
    {
        float timeElapsedMs = -1f;

        if (timers.ContainsKey(name))
        {
            Stopwatch watch;
            timers.TryGetValue(name, out watch);
            watch.Stop();
            // The timer is removed, so Stop can only be called once per StartTimer.
            timeElapsedMs = watch.ElapsedMilliseconds;
            timers.Remove(name);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Timer could not be found");
        }

        return timeElapsedMs;
    }
}
