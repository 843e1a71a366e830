/// <summary>
/// Nemesis attacks; each name is also a trigger parameter on the Nemesis Animator.
/// </summary>
public enum NemesisTrigger
{
    Blizzard
}
