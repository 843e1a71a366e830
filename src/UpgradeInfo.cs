using System;

/// <summary>
/// An upgrade and the stage the player owns of it; stage 0 is the base tier.
/// </summary>
[Serializable]
public class UpgradeInfo
{
    public Upgrade Upgrade;
    public int Stage;
}
