/*
 * Wraps the Wwise sound engine (AkSoundEngine) in static helpers that play, throttle, stop, pause
 * and resume events. Initialize must run before PlaySound, because PlaySound reads the events
 * dictionary and allAudio list that Initialize creates. Each posted event becomes an
 * AudioReference in allAudio, with an end-of-event callback that removes it again. The stop, pause
 * and resume methods work by walking that list, and masterPause gates both new sounds and the
 * ordinary resume. Repeated obstacle-cluster hits are counted into streaks that escalate to bigger
 * sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager
{
#region PRIVATE_VARIABLES
    /// <summary>
    /// Streak thresholds for ManageClusterAudio: the medium sound needs hitCount above 3 and the
    /// large one hitCount above 30.
    /// </summary>
    const int mediumClusterHitsForSoundToPlay = 3;
    const int largeClusterHitsForSoundToPlay = 30;
    /// <summary>
    /// Minimum gap in seconds between two posts of the same throttled event, on
    /// realtimeSinceStartup. If an event last played at 10.00, a call at 10.10 (gap 0.10) is
    /// dropped and a call at 10.20 plays.
    /// </summary>
    const float time = .15f;
    /// <summary>
    /// Seconds of Time.time without a cluster hit before the streak resets; the large cluster
    /// sound's fade-out also waits on it.
    /// </summary>
    const float timeOut = 0.3f;
    /// <summary>
    /// Fade length in seconds, sent to Wwise as 1500 milliseconds.
    /// </summary>
    const float fadeOutForClusterCollisions = 1.5f;

    /// <summary>
    /// Out parameter of every LoadBank call, so it holds the ID of the most recently loaded bank.
    /// </summary>
    static uint bankID = 0;
    static System.IntPtr pointer;

    /// <summary>
    /// Holds the Time.time of the most recent cluster hit, not a duration.
    /// </summary>
    static float TimeSinceLastCall;

    /// <summary>
    /// Hits in the current cluster streak; normalPlayed and largePlayed keep each escalation to one
    /// play per streak.
    /// </summary>
    static int hitCount = 0;
    static bool normalPlayed, largePlayed;

    //events store the events that have played at real time
    static Dictionary<string, float> events;

    /// <summary>
    /// Shared emitter used when a caller passes no GameObject.
    /// </summary>
    static GameObject SoundHolder;

    /// <summary>
    /// One posted event instance. It is the callback cookie, and since Equals is not overridden,
    /// List.Contains and List.Remove match it by reference.
    /// </summary>
    public class AudioReference
    {
        public string eventName;
        public GameObject SoundHolder;
        /// <summary>
        /// Only PauseSound and ResumeSound check this; the master versions act on every entry.
        /// </summary>
        public bool IsPausable;

        public AudioReference(string eventName, GameObject SoundHolder, bool IsPausable)
        {
            this.eventName = eventName;
            this.SoundHolder = SoundHolder;
            this.IsPausable = IsPausable;
        }

    }

    /// <summary>
    /// Sounds posted and not yet finished or stopped; one event name may appear several times.
    /// </summary>
    public static List<AudioReference> allAudio;

#endregion

    /// <summary>
    /// While true, PlaySound drops every request and ResumeSound does nothing; only
    /// MasterResumeSound clears it.
    /// </summary>
    static bool masterPause;

#region Entries
    public const string GamePlay_Music                          = "mx_trk_ful_startMX";
    public const string Alpy_Death                              = "sfx_alp_col_death";
    public const string Alpy_Hit                                = "sfx_alp_col_hit";
    public const string Alpy_miscNoise                          = "sfx_alp_ext_miscNoise";
    public const string Alpy_Scared                             = "sfx_alp_rea_scared";
    public const string Alpy_Collect_Health                     = "sfx_alp_col_getHealth";
    public const string Alpy_Collect_Money                      = "sfx_alp_col_getMoney";

    public const string Auster_Blizzard_cast                    = "sfx_bos_abi_castBlizzard";
    public const string Auster_Storm_Start                      = "sfx_bos_vo_stormIn";
    public const string Auster_Sway                             = "sfx_bos_abi_sway";
    public const string Auster_Enter                            = "sfx_bos_abi_enter"; 
    
    public const string Ret_Hit_Hazard                          = "sfx_ret_col_hit";
    public const string Ret_Hit_Bomb                            = "sfx_ret_col_bomb";
    public const string Ret_Hit_Auster                          = "sfx_ret_col_bossLaser";

    public const string Obs_Hazard_Hit_Hazard                   = "sfx_obs_cluster";
    public const string Obs_Hazard_Hit_Hazard_2                 = "sfx_obs_groupClusterSmall";
    public const string Obs_Hazard_Hit_Hazard_3                 = "sfx_obs_groupClusterBig";

    public const string UI_Pause                                = "sfx_ui_gpl_pause";
    public const string UI_Switch_Screen                        = "sfx_ui_mnu_screenSlide";
    public const string UI_Shop_Purchase                        = "sfx_ui_mnu_shopPurchase";
    public const string UI_Shop_Slide                           = "sfx_ui_mnu_shopSlide";
    public const string UI_ButtonPress                          = "sfx_ui_mnu_buttonNoSlide";
    public const string Main_Transition                         = "sfx_mnu_start";

    public const string MainSFXBank                             = "sfx_main";
    public const string MainMXBank                              = "mx_main";

    public const string Main_Music_Container                    = "Ww_sta_music";
    public const string Music_Boss_State                        = "Ww_sta_music_boss";
    public const string Music_Idle_State                        = "Ww_sta_music_idle";
    public const string Music_Menu_State                        = "Ww_sta_music_menu";
    public const string Music_Shop_State                        = "Ww_sta_music_shop";

    public const string Music_Intensity_RTPC                    = "Ww_rtpc_intensity";

    public const string Music_Pause                             = "ww_pause";
    public const string Music_Resume                            = "ww_resume";
#endregion

    /// <summary>
    /// Calling this again replaces the list and dictionary, so sounds already playing are no longer
    /// tracked, and it creates another holder.
    /// </summary>
    public static void Initialize()
    {
        allAudio = new List<AudioReference>();
        createSoundHolder();
        LoadBank(MainMXBank);
        LoadBank(MainSFXBank);

        masterPause = false;

        events = new Dictionary<string, float>();
    }

    public static void createSoundHolder()
    {
        SoundHolder = new GameObject("SoundHolder");
        SoundHolder.AddComponent<Rigidbody>();
        SoundHolder.AddComponent<SoundHolderBehaviour>();
    }

    // Runs the big cluster sound's fade-out on the shared holder.
    class SoundHolderBehaviour : MonoBehaviour { }

    public static void RenderAudio()
    {
        AkSoundEngine.RenderAudio();
    }

    public static void LoadBank(string eventName)
    {
        //LoadBank initially separated to allow for limiting memory use at some point in time
        AkSoundEngine.LoadBank(eventName, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankID);
    }

    public static void UnloadBank(string eventName)
    {
        AkSoundEngine.UnloadBank(eventName, pointer);
    }

    /// <summary>
    /// Branch order: master pause drops the call, cluster hits go to ManageClusterAudio, three UI
    /// events always play, and any other known event plays only after the throttle gap.
    /// </summary>
    public static void PlaySound(string eventName, GameObject SoundHolder, bool isPausable = false)
    {
        if (!masterPause)
        {
            if (events.ContainsKey(eventName))
            {
                // Only the second and later cluster hits reach here. The very first one is unknown
                // to events, so the else branch plays it directly without touching hitCount.
                if (eventName == Obs_Hazard_Hit_Hazard)
                {
                    ManageClusterAudio(SoundHolder);
                }
                else if (eventName == UI_ButtonPress || eventName == UI_Shop_Purchase || eventName == UI_Shop_Slide)
                {
                    AudioReference newAudio = new AudioReference(eventName, SoundHolder, isPausable);
                    AkSoundEngine.PostEvent(eventName, SoundHolder, (uint)AkCallbackType.AK_EndOfEvent, EndofSoundCallback, newAudio);
                    AudioManager.allAudio.Add(newAudio);
                }
                else if (Time.realtimeSinceStartup - events[eventName] > time)
                {
                    AudioReference newAudio = new AudioReference(eventName, SoundHolder, isPausable);
                    AkSoundEngine.PostEvent(eventName, SoundHolder, (uint)AkCallbackType.AK_EndOfEvent, EndofSoundCallback, newAudio);
                    AudioManager.allAudio.Add(newAudio);

                    events[eventName] = Time.realtimeSinceStartup;
                }
            }
            else
            {
                // The first post of any event name plays unconditionally and starts its throttle
                // clock.
                AudioReference newAudio = new AudioReference(eventName, SoundHolder, isPausable);
                AkSoundEngine.PostEvent(eventName, SoundHolder, (uint)AkCallbackType.AK_EndOfEvent, EndofSoundCallback, newAudio);
                AudioManager.allAudio.Add(newAudio);
                events.Add(eventName, Time.realtimeSinceStartup);
            }
        }
    }

    /// <summary>
    /// The null check also catches a holder that was destroyed, because Unity objects compare equal
    /// to null once destroyed.
    /// </summary>
    public static void PlaySound(string eventName, bool isPausable = false)
    {
        if (SoundHolder == null)
        {
            createSoundHolder();
        }
        PlaySound(eventName, SoundHolder, isPausable);
    }

    /// <summary>
    /// WaitUntil re-tests each frame. When no cluster hit has come for timeOut seconds, the large
    /// sound is stopped with a sine fade.
    /// </summary>
    static IEnumerator fadeOutLargeAmmountOfObstaclesLoop(GameObject SoundHolder)
    {
        yield return new WaitUntil(checkIfSoundsShouldReset);
        AkSoundEngine.ExecuteActionOnEvent(Obs_Hazard_Hit_Hazard_3, AkActionOnEventType.AkActionOnEventType_Stop, SoundHolder, (int)(fadeOutForClusterCollisions * 1000), AkCurveInterpolation.AkCurveInterpolation_Sine);
    }

    public static bool checkIfSoundsShouldReset()
    {
        // For example, with the last hit at 5.00, a check at 5.35 gives 0.35 > 0.3, so this
        // returns true.
        return Time.time - TimeSinceLastCall > timeOut;
    }

    /// <summary>
    /// Trace of one streak: the hit with hitCount 0 plays the base sound and clears both flags, and
    /// hits with hitCount 1 to 3 play nothing. The hit with hitCount 4 plays the medium sound, and
    /// the hit with hitCount 31 plays the large one.
    /// </summary>
    public static void ManageClusterAudio(GameObject SoundHolder)
    {
         if (checkIfSoundsShouldReset())
        {
            hitCount = 0;
        }

        if (hitCount < 1)
        {
            AudioReference newAudio = new AudioReference(Obs_Hazard_Hit_Hazard, SoundHolder, false);
			AkSoundEngine.PostEvent(Obs_Hazard_Hit_Hazard, SoundHolder, (uint)AkCallbackType.AK_EndOfEvent, EndofSoundCallback, newAudio);
            AudioManager.allAudio.Add(newAudio);

            largePlayed = false;
            normalPlayed = false;
        }
        else if (hitCount > mediumClusterHitsForSoundToPlay && !normalPlayed)
        {
            AudioReference newAudio = new AudioReference(Obs_Hazard_Hit_Hazard_2, SoundHolder, false);
			AkSoundEngine.PostEvent(Obs_Hazard_Hit_Hazard_2, SoundHolder, (uint)AkCallbackType.AK_EndOfEvent, EndofSoundCallback, newAudio);
            AudioManager.allAudio.Add(newAudio);
            normalPlayed = true;
        }
        else if (hitCount > largeClusterHitsForSoundToPlay && !largePlayed)
        {
            // The large cluster sound is the only cluster sound marked pausable.
            AudioReference newAudio = new AudioReference(Obs_Hazard_Hit_Hazard_3, SoundHolder, true);
			AkSoundEngine.PostEvent(Obs_Hazard_Hit_Hazard_3, SoundHolder, (uint)AkCallbackType.AK_EndOfEvent, EndofSoundCallback, newAudio);
            // The coroutine needs a MonoBehaviour on this holder to run on; the shared holder has
            // its own.
            SoundHolder.GetComponent<MonoBehaviour>().StartCoroutine(fadeOutLargeAmmountOfObstaclesLoop(SoundHolder));
            AudioManager.allAudio.Add(newAudio);
            largePlayed = true;
        }

        hitCount++;

        // Stamped after counting, so the next call measures its gap from this hit.
        TimeSinceLastCall = Time.time;

    }

    /// <summary>
    /// Stops only the first tracked entry with this name, on that entry's holder. Other instances
    /// keep playing, and if none matches, Remove is given null and removes nothing.
    /// </summary>
    public static void StopSound(string eventName, float fade = 1f)
    {
        uint id = AkSoundEngine.GetIDFromString(eventName);

        AudioReference stopped = null;

        foreach (AudioReference ad in allAudio)
        {
            if (ad.eventName == eventName)
            {
                // The fade is given in seconds and sent as milliseconds, so the default of 1
                // becomes 1000.
                AkSoundEngine.ExecuteActionOnEvent(id, AkActionOnEventType.AkActionOnEventType_Stop, ad.SoundHolder, (int)(fade * 1000), AkCurveInterpolation.AkCurveInterpolation_Sine);
                stopped = ad;
                break;
            }
        }
        allAudio.Remove(stopped);
    }

    /// <summary>
    /// Pauses only pausable entries with a one-second fade, and leaves masterPause unchanged.
    /// </summary>
    public static void PauseSound()
    {
        uint eventID;
        foreach (AudioReference ad in allAudio)
        {
            if (ad.IsPausable)
            {
            eventID = AkSoundEngine.GetIDFromString(ad.eventName);
            AkSoundEngine.ExecuteActionOnEvent(eventID, AkActionOnEventType.AkActionOnEventType_Pause, ad.SoundHolder, 1000, AkCurveInterpolation.AkCurveInterpolation_Sine);
            }
        }
    }

    /// <summary>
    /// Pauses every tracked entry, pausable or not, and blocks new sounds until MasterResumeSound.
    /// </summary>
    public static void MasterPauseSound()
    {
        uint eventID;
        foreach (AudioReference ad in allAudio)
        {
            eventID = AkSoundEngine.GetIDFromString(ad.eventName);
            AkSoundEngine.ExecuteActionOnEvent(eventID, AkActionOnEventType.AkActionOnEventType_Pause, ad.SoundHolder, 1000, AkCurveInterpolation.AkCurveInterpolation_Sine);
        }
        masterPause = true;
    }

    /// <summary>
    /// Does nothing during a master pause, so an ordinary resume cannot undo it.
    /// </summary>
    public static void ResumeSound()
    {
        if (!masterPause)
        {
            uint eventID;
            foreach (AudioReference ad in allAudio)
            {
                if (ad.IsPausable)
                {
                    eventID = AkSoundEngine.GetIDFromString(ad.eventName);
                    AkSoundEngine.ExecuteActionOnEvent(eventID, AkActionOnEventType.AkActionOnEventType_Resume, ad.SoundHolder, 1000, AkCurveInterpolation.AkCurveInterpolation_Sine);
                }
            }
        }
    }

    /// <summary>
    /// Also resumes sounds that PauseSound paused, since it ignores IsPausable.
    /// </summary>
    public static void MasterResumeSound()
    {
        uint eventID;
        foreach (AudioReference ad in allAudio)
        {
            eventID = AkSoundEngine.GetIDFromString(ad.eventName);
            AkSoundEngine.ExecuteActionOnEvent(eventID, AkActionOnEventType.AkActionOnEventType_Resume, ad.SoundHolder, 1000, AkCurveInterpolation.AkCurveInterpolation_Sine);
        }
        masterPause = false;
    }

    public static void SetRTPCValue(string NameofRTPC, float value)
    {
        AkSoundEngine.SetRTPCValue(NameofRTPC, value);
    }

    /// <summary>
    /// BattleManager uses this to switch Main_Music_Container between Music_Boss_State and
    /// Music_Idle_State, then calls RenderAudio.
    /// </summary>
    public static void ChangeState(string NameOfStateContainer, string NameOfState)
    {
        AkSoundEngine.SetState(NameOfStateContainer, NameOfState);
    }

    /// <summary>
    /// The cookie is the AudioReference given to PostEvent. The Contains check covers an entry that
    /// StopSound has already removed.
    /// </summary>
    static void EndofSoundCallback (object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info)
    {
        AudioReference finished = (AudioReference) in_cookie;
		if (in_type == AkCallbackType.AK_EndOfEvent && AudioManager.allAudio.Contains(finished))
		{
            AudioManager.allAudio.Remove(finished);
		}
    }
}
