/*
 * Holds the game's current UI, run and title states as static properties that only its Change
 * methods can set, and logs each change. Changing the UI state also keeps the previous one and
 * asks UIManager to refresh with the given update mode.
 */
using UnityEngine;

public static class StateManager
{
    public static StateUI StateUI { get; private set; }
    public static StateRun StateRun { get; private set; }

    public static StateUI OldStateUI { get; private set; }

    public static StateTitle StateTitle { get; private set; }

    public static void ChangeStateUI(StateUI newStateUI, UpdateMode updateMode)
    {
        Debug.Log("StateManager is swapping the UI state from \"" + StateUI + "\" to \"" + newStateUI + "\".");
        // The old state is captured before it is overwritten, and the refresh runs only after both
        // properties hold their new values.
        OldStateUI = StateUI;
        StateUI = newStateUI;

        Singleton<UIManager>.Instance.Refresh(updateMode);
    }
    public static void ChangeStateRun(StateRun newStateRun)
    {
        Debug.Log("StateManager is swapping the run state from \"" + StateRun + "\" to \"" + newStateRun + "\".");
        StateRun = newStateRun;
    }
    public static void ChangeStateTitle(StateTitle newStateTitle)
    {
        Debug.Log("StateManager is swapping the title state from \"" + StateTitle + "\" to \"" + newStateTitle + "\".");
        StateTitle = newStateTitle;
    }
}
