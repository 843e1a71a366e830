using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the tutorial slowdowns, including scaling game time and showing info
/// about the game at the right time. You will want to use the DecideToShowInfo
/// method elsewhere in the code to show info.
/// </summary>
public class PlayableTutorialManager : Singleton<PlayableTutorialManager> {

	// ENUM PROPERTIES

    /// <summary>
    /// Holds state info for the PlayableTutorialManager.
    /// </summary>
	private enum StateInfo {
		Hide,
		Delay,
		Show,
	}

	// INSPECTOR PROPERTIES

	// Reference to text object
	[SerializeField]
	private GameObject infoBox;
	// Reference to text component of text object
	private Text textInfoBox;
	// Reference to progress bar
	[SerializeField]
	private GameObject progressBar;
	// Reference to rect transform of progress bar object
	private RectTransform rectTransformProgressBar;
	// Reference to image of progress bar object
	private Image imageProgressBar;
	// Prefix for tutorial save keys
	[SerializeField]
	private string tutorialSaveTagPrefix = "tutorial_tutorial_";
	// Tutorial info currently being handled
	[SerializeField]
	private TutorialInfo tutorialInfoCurrent;
	// Time to fade time scale into game with
	[SerializeField]
	private float timeScaleFadeDuration;
	// Time scale to resume to after infobox closes
	float previousTimeScale;
	// Time to delay infobox by
	private float timeBeforeShowInfoMax;
	// Total time elapsed since started delay
	private float timeBeforeShowInfoCurrent;
	// Frames needed to hold onto infobox box to close it
	[SerializeField]
	private int framesToShowInfoMax;
	// Frames elapsed since started dismissing infobox
	private int framesToShowInfoCurrent;
	// List of tutorial info objects
	public List<TutorialInfo> TutorialInfos;
	// Dictionary of tutorial info objects
	private Dictionary<string, TutorialInfo> tutorialInfoDictionary;

	protected PlayableTutorialManager () {
	}

	// AWAKE METHODS

	// Sets initial info for game
	void Awake () {
		stateInfo = StateInfo.Hide;
		graphicRaycaster = GetComponent<GraphicRaycaster>();
		
		textInfoBox = infoBox.GetComponent<Text>();
		textInfoBox.text = string.Empty;

		rectTransformProgressBar = progressBar.GetComponent<RectTransform>();
		imageProgressBar = progressBar.GetComponent<Image>();

		tutorialInfoDictionary = new Dictionary<string, TutorialInfo>();
		foreach(TutorialInfo tutorialInfo in TutorialInfos) {
			// Duplicate keys throw here, so every TutorialInfo key must be unique.
			tutorialInfoDictionary.Add(tutorialInfo.Key, tutorialInfo);
		}
	}

	void Start () {
		Pull();
	}

	// Pulls playable tutorial info from read write save manager
	public void Pull () {
		for (int i = 0; i < TutorialInfos.Count; i ++) {
			string key = tutorialSaveTagPrefix + TutorialInfos[i].Key;
			// A missing save entry reads as not yet shown.
			TutorialInfos[i].IsBeenShown = Singleton<ReadWriteSaveManager>.Instance.GetData(key, false, true);
		}
	}

	// Pushes playable tutorial info to read write save manager
	public void Push () {
		for (int i = 0; i < TutorialInfos.Count; i ++) {
			string key = tutorialSaveTagPrefix + TutorialInfos[i].Key;
			Singleton<ReadWriteSaveManager>.Instance.SetData(key, TutorialInfos[i].IsBeenShown);
		}
		Singleton<ReadWriteSaveManager>.Instance.Write();
	}

	// UPDATE METHODS

	private StateInfo stateInfo;
	private GraphicRaycaster graphicRaycaster;

	// Advances the delay before showing info and listens for the hold that dismisses it
	void Update () {
		switch (stateInfo) {
			case StateInfo.Hide:
				break;
			case StateInfo.Delay:
				// Wait until it is time to show info
				timeBeforeShowInfoCurrent += Time.deltaTime;
				if (timeBeforeShowInfoCurrent >= timeBeforeShowInfoMax) {
					ShowInfo();
				}
				break;
			case StateInfo.Show:
				// Hide reticle until they let go
				Singleton<InputManager>.Instance.HideReticle();
				// Wait until player holds for a number of frames to hide the infobox
				if (Singleton<InputManager>.Instance.GetCursorButton()) {
					rectTransformProgressBar.position = Singleton<InputManager>.Instance.CursorPosition();
					framesToShowInfoCurrent ++;
					// Counted in frames, not seconds, because time is scaled to zero here; the
					// needed hold depends on frame rate.
					if (framesToShowInfoCurrent >= framesToShowInfoMax) {
						HideInfo();
					}
				}
				// Reset the hold counter if they stop pressing
				else {
					framesToShowInfoCurrent = 0;
				}
				imageProgressBar.fillAmount = (float)framesToShowInfoCurrent / framesToShowInfoMax;
				break;
		}
	}

	// PUBLIC METHODS

	// Prepares data to allow the player to leave the tutorial and resume the game in time
	public void DecideToShowInfo (string key, float delay) {
		if (stateInfo == StateInfo.Hide) {
			// An unknown key leaves the current info null and ends the request; only one hint can
			// be queued, since calls are ignored outside Hide.
			tutorialInfoDictionary.TryGetValue(key, out tutorialInfoCurrent);
			if (tutorialInfoCurrent != null) {
				// Skipped while time is already fading, so a hint never fights another time-scale
				// change.
				if (tutorialInfoCurrent.IsShouldBeShown && !TimeScaleManager.Instance.IsScalingTime) {
					stateInfo = StateInfo.Delay;
					timeBeforeShowInfoMax = delay;
				}
			}
		}
	}

	// PRIVATE METHODS

	// Shows info on scene overlay
	private void ShowInfo () {
		stateInfo = StateInfo.Show;

		// Enable raycasting target of info box
		graphicRaycaster.enabled = true;

		// Hide reticle to emphasize that user has to let go before it reappears
		Singleton<InputManager>.Instance.HideReticle();

		// Pause game time
		previousTimeScale = Time.timeScale;
		TimeScaleManager.Instance.ScaleTime(0, timeScaleFadeDuration);

		// Set text to tutorial message
		textInfoBox.text = tutorialInfoCurrent.Message;

		// Mark tutorial as seen
		tutorialInfoCurrent.IsBeenShown = true;

		// Save the tutorial state
		Push();
	}

	// Hides info on scene overlay
	private void HideInfo () {
		stateInfo = StateInfo.Hide;

		// Disable raycasting target of info box
		graphicRaycaster.enabled = false;

		// Resume game time
		TimeScaleManager.Instance.ScaleTime(previousTimeScale, timeScaleFadeDuration);
		
		// Clear text out
		textInfoBox.text = string.Empty;

		// Clear progress bar out
		imageProgressBar.fillAmount = 0;

		// Clear info out
		tutorialInfoCurrent = null;

		// Clear delay counter
		timeBeforeShowInfoCurrent = 0;

		// Clear hold counter
		framesToShowInfoCurrent = 0;

		// Save the progress
		Singleton<ReadWriteSaveManager>.Instance.Write();
	}

	// Resets to initial state
	public void Reset () {
		stateInfo = StateInfo.Hide;
		timeBeforeShowInfoCurrent = 0;
		// The time scale is restored by the TimeScaleManager's own reset; a hint being shown is
		// cleared from the screen.
		graphicRaycaster.enabled = false;
		textInfoBox.text = string.Empty;
		imageProgressBar.fillAmount = 0;
		framesToShowInfoCurrent = 0;
		tutorialInfoCurrent = null;
	}

	// LIFE CYCLE METHODS

	void OnEnable () {
		EventsManager.StartListening("reset", Reset);
	}

	void OnDisable () {
		EventsManager.StopListening("reset", Reset);
	}

}
