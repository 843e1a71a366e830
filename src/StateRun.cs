/// <summary>
/// What the run is doing: nothing, travelling, fighting the Nemesis or playing the tutorial.
/// </summary>
public enum StateRun
{
    None,
    Travel,
    Battle,
    PlayTutorial
}
