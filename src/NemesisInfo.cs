using System;

/// <summary>
/// The properties of one boss; BattleManager picks one matching the current difficulty when the
/// boss spawns.
/// </summary>
[Serializable]
public class NemesisInfo
{
    public Difficulty Difficulty;
    public float Health;                    // Hit points; the melter takes BattleManager's damagePerSecond from them
    public float TimeBetweenManeuvers;      // Seconds between two maneuvers (animator trigger and cluster)
    public float TimeBetweenShots;          // Seconds between two shots of the nemesis hazard
}
