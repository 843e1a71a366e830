/// <summary>
/// Which stage the title screen shows: the plain title, a new high score or game over.
/// </summary>
public enum StateTitle
{
    Title,
    High,
    Over
}
