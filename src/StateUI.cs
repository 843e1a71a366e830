/// <summary>
/// The screen the UI shows; panels, headers and buttons are matched against it.
/// </summary>
public enum StateUI
{
    Title,
    Run,
    Pause,
    Dead,
    Shop,
    Settings,
    Credits,
    Tutorial
}
