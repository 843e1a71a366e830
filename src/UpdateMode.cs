/// <summary>
/// Whether a visual change snaps at once or animates over time.
/// </summary>
public enum UpdateMode
{
    Immediate,
    Gradual
}
