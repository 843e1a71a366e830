/*
 * Drives a single run: Update adds distance while the run is traveling and switches to a battle
 * each time a set stretch of meters has passed. StartRun and StopRun handle the audio, analytics,
 * save data, time scale and UI state changes for each way a run can begin, resume, pause or end.
 * Reset listens to the "reset" event from OnEnable and restores the per-run fields, so
 * BeginNewRun, which fires that event, starts each new run from the head start distance.
 * IsReviveAvailable and IsHighScore read the same saved high score that the high-score death path
 * writes.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class ProgressionManager : Singleton<ProgressionManager> {
	public enum StartType {
		BeginNewRun,
		ReviveFromAd,
		PressPauseButton
	};
	public enum StopType {
		DieWithHighScore,
		DieWithoutHighScore,
		OfferToPlayAd,
		PressPauseButton
	};
    /// <summary>
    /// Set only by SetDifficultyBasedOnMeters from the run distance, and added to the name of the
    /// analytics event sent before each battle.
    /// </summary>
    public Difficulty Difficulty;	
	protected ProgressionManager() { }

	/// <summary>
	/// Whole-meter distance at which the last battle began; the next battle fires
	/// metersBetweenBattles after it. Reset sets it to the head start distance, the same value it
	/// gives meters.
	/// </summary>
	int metersOfLastBattle = 0;
	[SerializeField] float metersBetweenBattles;

	[Header("Meters")]
	[SerializeField] public float meters = 0;
    public float MetersPerSecond;

	[Header("References")]
	[SerializeField] BackgroundController backgroundController;
	
	[Header("AB Testing")]
	public GameObject AB_Tester;
	public GameObject TutorialLong;
	public GameObject TutorialShort;

	[Header("Progression")]
	[SerializeField] bool isAbleToRevive = true;

    /// <summary>
    /// Both thresholds gate IsReviveAvailable: the run must pass the given percent of the saved
    /// high score and also the absolute meter count.
    /// </summary>
    [Header("Ads")]
    [SerializeField] float minimumPercentToGetAd = 50;
    [SerializeField] float minimumMetersToGetAd = 75;

	/// <summary>
	/// Starts the audio system and the menu music state when this object loads, before any run
	/// begins.
	/// </summary>
	void Awake () {
		AudioManager.Initialize();
		AudioManager.PlaySound("mx_trk_ful_startMX");
		AudioManager.ChangeState("Ww_sta_music", "Ww_sta_music_menu");
		AudioManager.RenderAudio();
	}

	void Update () 
    {
		if (StateManager.StateUI == StateUI.Run && StateManager.StateRun == StateRun.Travel) 
        {
			meters += MetersPerSecond * Time.deltaTime;
			// meters % 100 makes intensity climb from 0 toward 100 over each hundred meters and
			// then drop back, e.g. 250.5 meters sends 50.5.
			AudioManager.SetRTPCValue("Ww_rtpc_intensity", (meters % 100));

			// Compares truncated meters, so a battle fires once per stretch: with
			// metersBetweenBattles 100 and the last battle at 0, it triggers when meters reaches
			// 100.x, records 100, and the next waits for 200. Switching to Battle also stops this
			// block from adding meters until the run state goes back to Travel.
			if ((int) meters >= metersOfLastBattle + metersBetweenBattles) {
				metersOfLastBattle = (int) meters;
                StateManager.ChangeStateRun(StateRun.Battle);
                Singleton<TimerManager>.Instance.StartTimer("Nemesis");
                GameAnalyticsManager.GameAnalyticsDesignEvent("Player:Health:PreNemesis:" + Difficulty, Singleton<PayloadController>.Instance.Health.Current);
			}
		}
	}

    /// <summary>
    /// Every way play resumes comes through here. Each case sets the Run UI state, but only
    /// BeginNewRun resets the run and sets the run state to Travel.
    /// </summary>
    public void StartRun(StartType startType) {
		switch (startType) {
			case StartType.BeginNewRun:
                AudioManager.PlaySound("sfx_alp_ext_miscNoise", true);
                AudioManager.RenderAudio();
				// Fires the event that calls Reset here and in other listeners, so distance and
				// revive availability start fresh before health is refilled and the UI switches.
				EventsManager.TriggerEvent("reset");
				Singleton<PayloadController>.Instance.Health.Heal();
                Singleton<PayloadController>.Instance.ToggleOnScreen(true);
                GameAnalyticsManager.GameAnalyticsProgressionEvent(GAProgressionStatus.Start, "BeganRun", Mathf.RoundToInt(meters));
				TutorialLong.GetComponent<PlayableTutorialManager>().DecideToShowInfo("reticle", 1);
                StateManager.ChangeStateRun(StateRun.Travel);
				StateManager.ChangeStateUI(StateUI.Run, UpdateMode.Immediate);
                Singleton<BattleManager>.Instance.nemesisDefeatCount = 0;
				// Moves the background by the head start upgrade stage, matching the head start
				// distance that Reset gave meters.
				backgroundController.Jump(Singleton<UpgradeManager>.Instance.GetUpgradeStage("head start"));
				break;
			case StartType.ReviveFromAd:
                AudioManager.MasterResumeSound();
                AudioManager.RenderAudio();
                StateManager.ChangeStateUI(StateUI.Run, UpdateMode.Gradual);
                GameAnalyticsManager.GameAnalyticsProgressionEvent(GAProgressionStatus.Start, "RevivedRun", Mathf.RoundToInt(meters));
				Singleton<TimeScaleManager>.Instance.ScaleTime(1, 0f);
				// One revive per run: IsReviveAvailable now returns false until the next Reset.
				isAbleToRevive = false;
				break;
			case StartType.PressPauseButton:
                AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
                AudioManager.PlaySound("sfx_ui_gpl_pause");
                AudioManager.PlaySound("ww_resume");
                AudioManager.RenderAudio();
                AudioManager.ResumeSound();
				Singleton<TimeScaleManager>.Instance.ScaleTime(1, 0);
                StateManager.ChangeStateUI(StateUI.Run, UpdateMode.Gradual);
                // The nemesis timer is toggled only during a battle, and this toggle mirrors the
                // one in StopRun's pause case, so the two must stay paired or the timer ends up in
                // the wrong pause state.
                if (StateManager.StateRun == StateRun.Battle) {
                    Singleton<TimerManager>.Instance.TogglePause("Nemesis");
                }
				break;
		}
	}
	/// <summary>
	/// Ends or suspends the run. The two death cases differ in the title state they show and in
	/// DieWithHighScore saving the distance as the new high score.
	/// </summary>
	public void StopRun (StopType stopType) {
        Debug.Log("Stopping run: "+stopType);
		switch(stopType) {
			case StopType.DieWithHighScore:
                AudioManager.PauseSound();
                AudioManager.PlaySound("sfx_alp_col_death");
                AudioManager.RenderAudio();
                AudioManager.StopSound("sfx_alp_ext_miscNoise");
                AudioManager.ChangeState("Ww_sta_music", "Ww_sta_music_menu");
                GameAnalyticsManager.GameAnalyticsDesignEvent("Player:Dead:"+Singleton<PayloadController>.Instance.hitBy);
                GameAnalyticsManager.GameAnalyticsProgressionEvent(GAProgressionStatus.Fail, "EndRun", "Died", Singleton<PayloadController>.Instance.hitBy, Mathf.RoundToInt(meters));
                Singleton<SocialManager>.Instance.ReportDistanceRun(meters);
                GameAnalyticsManager.GameAnalyticsDesignEvent("DistTraveled", meters);
                Singleton<InputManager>.Instance.Reset();
                Singleton<MelterController>.Instance.Reset();
                // Saves the floored distance, the same rounding IsHighScore uses, e.g. 312.8
                // meters is stored as 312.
                Singleton<ReadWriteSaveManager>.Instance.SetData("stats_score_high", Mathf.FloorToInt(meters));
                StateManager.ChangeStateRun(StateRun.None);
                StateManager.ChangeStateTitle(StateTitle.High);
				StateManager.ChangeStateUI(StateUI.Title, UpdateMode.Gradual);
                Singleton<SocialManager>.Instance.UploadScore(meters, "YOUR_HIGH_SCORE_LEADERBOARD_ID");
				Singleton<TimeScaleManager>.Instance.ScaleTime(0, 1f);
				break;
			case StopType.DieWithoutHighScore:
                AudioManager.PauseSound();
                AudioManager.PlaySound("sfx_alp_col_death");
                AudioManager.RenderAudio();
                AudioManager.StopSound("sfx_alp_ext_miscNoise");
                AudioManager.ChangeState("Ww_sta_music", "Ww_sta_music_menu");
                GameAnalyticsManager.GameAnalyticsDesignEvent("Player:Dead:"+Singleton<PayloadController>.Instance.hitBy);
                GameAnalyticsManager.GameAnalyticsProgressionEvent(GAProgressionStatus.Fail, "EndRun", "Died", Singleton<PayloadController>.Instance.hitBy, Mathf.RoundToInt(meters));
                Singleton<SocialManager>.Instance.ReportDistanceRun(meters);
                GameAnalyticsManager.GameAnalyticsDesignEvent("DistTraveled", meters);
                Singleton<InputManager>.Instance.Reset();
                Singleton<MelterController>.Instance.Reset();
                Singleton<SocialManager>.Instance.UploadScore(meters, "YOUR_HIGH_SCORE_LEADERBOARD_ID");
                StateManager.ChangeStateRun(StateRun.None);
				StateManager.ChangeStateTitle(StateTitle.Over);
				StateManager.ChangeStateUI(StateUI.Title, UpdateMode.Gradual);
				Singleton<TimeScaleManager>.Instance.ScaleTime(0, 1f);
				break;
			// Unlike the death cases, this leaves the run state and the noise started by
			// BeginNewRun alone and only moves the UI to Dead, so ReviveFromAd can continue the
			// same run with its distance intact.
			case StopType.OfferToPlayAd:
                AudioManager.PauseSound();
                AudioManager.PlaySound("sfx_alp_col_death");
                AudioManager.RenderAudio();
				Singleton<InputManager>.Instance.Reset();
                Singleton<MelterController>.Instance.Reset();
                GameAnalyticsManager.GameAnalyticsDesignEvent("Player:Dead:"+Singleton<PayloadController>.Instance.hitBy);
                GameAnalyticsManager.GameAnalyticsProgressionEvent(GAProgressionStatus.Fail, "EndRun", "Died", Singleton<PayloadController>.Instance.hitBy+"_AdOffered", Mathf.RoundToInt(meters));
                // Counts a played game here; the two death cases do not increment it.
                Singleton<ReadWriteSaveManager>.Instance.SetData("stats_games_played", Singleton<ReadWriteSaveManager>.Instance.GetData("stats_games_played", 0)+1);
				StateManager.ChangeStateUI(StateUI.Dead, UpdateMode.Gradual);
				Singleton<TimeScaleManager>.Instance.ScaleTime(0, 1f);
				break;
			case StopType.PressPauseButton: 
                AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
                AudioManager.PlaySound("sfx_ui_gpl_pause");
                AudioManager.PlaySound("ww_pause");
                AudioManager.RenderAudio();
                AudioManager.PauseSound();
				Singleton<InputManager>.Instance.Reset();
				Singleton<TimeScaleManager>.Instance.ScaleTime(0, 0);
                if (StateManager.StateRun == StateRun.Battle) {
                    Singleton<TimerManager>.Instance.TogglePause("Nemesis");
                }
				StateManager.ChangeStateUI(StateUI.Pause, UpdateMode.Gradual);
				break;
		}
	}

    /// <summary>
    /// With the default 50 percent and 75 meters and a saved high score of 200, the run must exceed
    /// 100 meters (half of 200) and 75 meters. With no saved score the percent check becomes meters
    /// &gt; 0, so only the 75 meter floor matters. It also needs the revive still unused this run
    /// and a passing internet check from AdManager.
    /// </summary>
    public bool IsReviveAvailable()
    {
        bool isMetersAcceptable = meters > (Singleton<ReadWriteSaveManager>.Instance.GetData("stats_score_high", 0) * (minimumPercentToGetAd / 100f)) && meters > minimumMetersToGetAd;
        return isAbleToRevive && isMetersAcceptable && Singleton<AdManager>.Instance.TestForInternet();
    }

	/// <summary>
	/// The comparison is strict, so matching the saved score is not a new high score: 200.9 meters
	/// against a saved 200 gives 200 &gt; 200, which is false.
	/// </summary>
	public bool IsHighScore() 
	{
		return Mathf.FloorToInt(meters) > Singleton<ReadWriteSaveManager>.Instance.GetData("stats_score_high", 0);
	}

    /// <summary>
    /// Maps each completed stretch of metersBetweenBattles to the next Difficulty value: with 100
    /// meters between battles, 250 meters gives index 2. The index is clamped to the number of enum
    /// names minus one, so the cast relies on the enum's values running from 0 without gaps.
    /// </summary>
    public void SetDifficultyBasedOnMeters() 
    {
        int metersAsInt = (int) (meters / metersBetweenBattles);
        int minEnumIndex = 0;
        int maxEnumIndex = System.Enum.GetNames(typeof(Difficulty)).Length - 1;

        Difficulty = (Difficulty) Mathf.Clamp(metersAsInt, minEnumIndex, maxEnumIndex);
    }

	/// <summary>
	/// Called through the "reset" event. Both distance fields start at the head start upgrade
	/// effect, so the first battle still comes a full metersBetweenBattles after the starting
	/// point, and Difficulty is recomputed from that starting distance.
	/// </summary>
	public void Reset() {
		isAbleToRevive = true;
        meters = Singleton<UpgradeManager>.Instance.GetUpgradeEffect("head start");
        metersOfLastBattle = Singleton<UpgradeManager>.Instance.GetUpgradeEffect("head start");
        SetDifficultyBasedOnMeters();
		Singleton<TimeScaleManager>.Instance.ScaleTime(1, 0);
	}

	/// <summary>
	/// The subscription follows the object's enabled state; while it is disabled, "reset" events do
	/// not reach Reset.
	/// </summary>
	void OnEnable() {
		EventsManager.StartListening("reset", Reset);
	}

	void OnDisable() {
		EventsManager.StopListening("reset", Reset);
	}

}
