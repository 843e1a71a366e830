/*
 * Wraps a restart or UI state change in a transition over several frames. ToRun and ToState only
 * set flags, the next Update begins the transition, and once the transition manager reports Ready
 * the pending action runs and the transition ends.
 */
using UnityEngine;

public class RestartManager : Singleton<RestartManager> {
	protected RestartManager() { }

	bool isStartingTransition = false;
	bool isStartingRun = false;
	bool isSwappingState = false;
	StateUI stateUITo;

	void Update () {
		if (isStartingTransition) {
            Singleton<TransitionManager>.Instance.Begin();
			isStartingTransition = false;
		} else if (Singleton<TransitionManager>.Instance.Ready) {       
			// If both are pending, starting a run comes first and the state swap waits for a later
			// Ready frame.
			if (isStartingRun) {
				isStartingRun = false;
                Singleton<ProgressionManager>.Instance.StartRun(ProgressionManager.StartType.BeginNewRun);
                Singleton<TransitionManager>.Instance.End();
			} else if (isSwappingState) {
				isSwappingState = false;
				StateManager.ChangeStateRun(StateRun.None);
				StateManager.ChangeStateUI(stateUITo, UpdateMode.Immediate);
				EventsManager.TriggerEvent("reset");
				Singleton<TransitionManager>.Instance.End();
			}
		}
	}

	public void ToState(StateUI stateUI) {
		isStartingTransition = true;
		stateUITo = stateUI;
		isSwappingState = true;
	}

	public void ToRun() {
		isStartingTransition = true;
		isStartingRun = true;
        AudioManager.ChangeState("Ww_sta_music", "Ww_sta_music_idle");
        AudioManager.RenderAudio();
	}

}
