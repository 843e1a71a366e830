// Stand-in for the Wwise sound engine's script interface (AkSoundEngine and its Ak* types): plain
// replacement that plays nothing. It keeps and logs what is posted and set, for tests and the log.
// A posted event "plays" for 60 frames (music, "mx_*", until stopped); its end-of-event callback
// runs on a later frame, from the stand-ins' hidden runner.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public enum AKRESULT { AK_NotImplemented = 0, AK_Success = 1, AK_Fail = 2 }

public enum AkCallbackType { AK_EndOfEvent = 1 }

public enum AkActionOnEventType { AkActionOnEventType_Stop = 0, AkActionOnEventType_Pause = 1, AkActionOnEventType_Resume = 2 }

public enum AkCurveInterpolation { AkCurveInterpolation_Log3 = 0, AkCurveInterpolation_Sine = 1 }

public class AkCallbackInfo { }

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info);
}

public static class AkSoundEngine
{
    public const int AK_DEFAULT_POOL_ID = -1;

    public class PlayingEvent
    {
        public string Name;
        public GameObject GameObject;
        public bool Paused;
        internal AkCallbackManager.EventCallback Callback;
        internal object Cookie;
    }

    public static readonly List<string> Posted = new List<string>();              // every event posted, in order
    public static readonly List<PlayingEvent> Playing = new List<PlayingEvent>();  // posted and not yet ended
    public static readonly List<string> Actions = new List<string>();             // e.g. "Stop sfx_ret_col_bossLaser"
    public static readonly Dictionary<string, float> RTPCs = new Dictionary<string, float>();
    public static readonly Dictionary<string, string> States = new Dictionary<string, string>();
    public static readonly List<string> Banks = new List<string>();
    static readonly Dictionary<uint, string> names = new Dictionary<uint, string>();

    static AkSoundEngine()
    {
        Engine.Resetting += () =>
        {
            Posted.Clear(); Playing.Clear(); Actions.Clear(); RTPCs.Clear(); States.Clear(); Banks.Clear();
        };
    }

    static void Log(string line) => Console.WriteLine("AkSoundEngine." + line);

    public static AKRESULT RenderAudio() => AKRESULT.AK_Success;

    public static AKRESULT LoadBank(string in_pszString, int in_memPoolId, out uint out_bankID)
    {
        out_bankID = GetIDFromString(in_pszString);
        Banks.Add(in_pszString);
        Log("LoadBank " + in_pszString);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT UnloadBank(string in_pszString, IntPtr in_pInMemoryBankPtr)
    {
        Banks.Remove(in_pszString);
        Log("UnloadBank " + in_pszString);
        return AKRESULT.AK_Success;
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags,
        AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
    {
        Posted.Add(in_pszEventName);
        Log("PostEvent " + in_pszEventName);
        var e = new PlayingEvent { Name = in_pszEventName, GameObject = in_gameObjectID, Cookie = in_pCookie };
        if ((in_uFlags & (uint)AkCallbackType.AK_EndOfEvent) != 0) e.Callback = in_pfnCallback;
        Playing.Add(e);
        if (!in_pszEventName.StartsWith("mx_")) StandIns.Runner.Later(60, () => End(e));
        return (uint)Posted.Count;
    }

    static void End(PlayingEvent e)
    {
        if (Playing.Remove(e)) e.Callback?.Invoke(e.Cookie, AkCallbackType.AK_EndOfEvent, new AkCallbackInfo());
    }

    public static AKRESULT ExecuteActionOnEvent(string in_pszEventName, AkActionOnEventType in_ActionType,
        GameObject in_gameObjectID, int in_uTransitionDuration, AkCurveInterpolation in_eFadeCurve)
    {
        string action = in_ActionType.ToString().Substring("AkActionOnEventType_".Length);
        Actions.Add(action + " " + in_pszEventName);
        Log("ExecuteActionOnEvent " + action + " " + in_pszEventName);
        foreach (var e in Playing.FindAll(p => p.Name == in_pszEventName && ReferenceEquals(p.GameObject, in_gameObjectID)))
        {
            if (in_ActionType == AkActionOnEventType.AkActionOnEventType_Stop) StandIns.Runner.Later(1, () => End(e));
            else e.Paused = in_ActionType == AkActionOnEventType.AkActionOnEventType_Pause;
        }
        return AKRESULT.AK_Success;
    }

    public static AKRESULT ExecuteActionOnEvent(uint in_eventID, AkActionOnEventType in_ActionType,
        GameObject in_gameObjectID, int in_uTransitionDuration, AkCurveInterpolation in_eFadeCurve) =>
        ExecuteActionOnEvent(names.TryGetValue(in_eventID, out var name) ? name : in_eventID.ToString(),
            in_ActionType, in_gameObjectID, in_uTransitionDuration, in_eFadeCurve);

    // 32-bit FNV-1 hash of the lower-case name.
    public static uint GetIDFromString(string in_pszString)
    {
        uint h = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(in_pszString.ToLowerInvariant())) h = (h * 16777619) ^ b;
        names[h] = in_pszString;
        return h;
    }

    // Every value is kept; a line is logged when the value enters a new band of 10 (the intensity is set each frame).
    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
    {
        if (!RTPCs.TryGetValue(in_pszRtpcName, out var old) || Math.Floor(old / 10) != Math.Floor(in_value / 10))
            Log("SetRTPCValue " + in_pszRtpcName + " " + in_value.ToString("0.##", CultureInfo.InvariantCulture));
        RTPCs[in_pszRtpcName] = in_value;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(string in_pszStateGroup, string in_pszState)
    {
        States[in_pszStateGroup] = in_pszState;
        Log("SetState " + in_pszStateGroup + " " + in_pszState);
        return AKRESULT.AK_Success;
    }
}
