// Stand-in for the Wwise sound engine's script interface (AkSoundEngine and its Ak* types): plain
// replacement that plays nothing. It keeps and logs what is posted and set, for tests and the log.
// A posted event "plays" for 60 frames (music, "mx_*", until stopped); its end-of-event callback
// runs on a later frame, from the stand-ins' hidden runner.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public enum AKRESULT { AK_Success = 1 }

public enum AkCallbackType { AK_EndOfEvent = 1 }

public enum AkActionOnEventType { AkActionOnEventType_Stop = 0, AkActionOnEventType_Pause = 1, AkActionOnEventType_Resume = 2 }

public enum AkCurveInterpolation { AkCurveInterpolation_Sine = 1 }

public class AkCallbackInfo { }

public static class AkCallbackManager
{
    public delegate void EventCallback(object cookie, AkCallbackType type, AkCallbackInfo info);
}

public static class AkSoundEngine
{
    public const int AK_DEFAULT_POOL_ID = -1;

    class PlayingEvent
    {
        public string Name;
        public GameObject GameObject;
        public AkCallbackManager.EventCallback Callback;
        public object Cookie;
    }

    public static readonly List<string> Posted = new List<string>();              // every event posted, in order
    public static readonly List<string> Actions = new List<string>();             // e.g. "Stop sfx_ret_col_bossLaser"
    public static readonly Dictionary<string, float> RTPCs = new Dictionary<string, float>();
    public static readonly Dictionary<string, string> States = new Dictionary<string, string>();
    static readonly List<PlayingEvent> playing = new List<PlayingEvent>();         // posted and not yet ended
    static readonly Dictionary<uint, string> names = new Dictionary<uint, string>();

    static AkSoundEngine()
    {
        Engine.Resetting += () => { Posted.Clear(); playing.Clear(); Actions.Clear(); RTPCs.Clear(); States.Clear(); };
    }

    static void Log(string line) => Console.WriteLine("AkSoundEngine." + line);

    public static AKRESULT RenderAudio() => AKRESULT.AK_Success;

    public static AKRESULT LoadBank(string name, int memoryPool, out uint bankID)
    {
        bankID = GetIDFromString(name);
        Log("LoadBank " + name);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT UnloadBank(string name, IntPtr memory)
    {
        Log("UnloadBank " + name);
        return AKRESULT.AK_Success;
    }

    public static uint PostEvent(string name, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        Posted.Add(name);
        Log("PostEvent " + name);
        var e = new PlayingEvent { Name = name, GameObject = gameObject, Cookie = cookie };
        if ((flags & (uint)AkCallbackType.AK_EndOfEvent) != 0) e.Callback = callback;
        playing.Add(e);
        if (!name.StartsWith("mx_")) StandIns.Runner.Later(60, () => End(e));
        return (uint)Posted.Count;
    }

    static void End(PlayingEvent e)
    {
        if (playing.Remove(e)) e.Callback?.Invoke(e.Cookie, AkCallbackType.AK_EndOfEvent, new AkCallbackInfo());
    }

    // Stop ends the event on the next frame; pause and resume are only logged.
    public static AKRESULT ExecuteActionOnEvent(string name, AkActionOnEventType action, GameObject gameObject, int fadeMilliseconds, AkCurveInterpolation curve)
    {
        string verb = action.ToString().Substring("AkActionOnEventType_".Length);
        Actions.Add(verb + " " + name);
        Log("ExecuteActionOnEvent " + verb + " " + name);
        if (action == AkActionOnEventType.AkActionOnEventType_Stop)
            foreach (var e in playing.FindAll(p => p.Name == name && ReferenceEquals(p.GameObject, gameObject)))
                StandIns.Runner.Later(1, () => End(e));
        return AKRESULT.AK_Success;
    }

    public static AKRESULT ExecuteActionOnEvent(uint id, AkActionOnEventType action, GameObject gameObject, int fadeMilliseconds, AkCurveInterpolation curve) =>
        ExecuteActionOnEvent(names.TryGetValue(id, out var name) ? name : id.ToString(), action, gameObject, fadeMilliseconds, curve);

    // 32-bit FNV-1 hash of the lower-case name.
    public static uint GetIDFromString(string name)
    {
        uint h = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant())) h = (h * 16777619) ^ b;
        names[h] = name;
        return h;
    }

    // Every value is kept; a line is logged when the value enters a new band of 10 (the intensity is set each frame).
    public static AKRESULT SetRTPCValue(string name, float value)
    {
        if (!RTPCs.TryGetValue(name, out var old) || Math.Floor(old / 10) != Math.Floor(value / 10))
            Log("SetRTPCValue " + name + " " + value.ToString("0.##", CultureInfo.InvariantCulture));
        RTPCs[name] = value;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(string group, string state)
    {
        States[group] = state;
        Log("SetState " + group + " " + state);
        return AKRESULT.AK_Success;
    }
}
