using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the shop upgrades and the stage owned of each. Stages are pulled from the save when first
/// needed and saved at once on every upgrade, under "upgrade_" and the upgrade's tag.
/// </summary>
public class UpgradeManager : Singleton<UpgradeManager>
{
    public List<UpgradeInfo> UpgradeInfos;

    // Prefix of the save keys of the stages
    [SerializeField] private string upgradeSaveTagPrefix = "upgrade_";

    private bool isPulled;

    protected UpgradeManager() { }

    /// <summary>
    /// Sets every stage from the save; a missing entry is the base stage 0.
    /// </summary>
    public void Pull()
    {
        isPulled = true;
        for (int i = 0; i < UpgradeInfos.Count; i++)
        {
            UpgradeInfos[i].Stage = Singleton<ReadWriteSaveManager>.Instance.GetData(upgradeSaveTagPrefix + UpgradeInfos[i].Upgrade.Tag, 0);
        }
    }

    // The effect of the owned tier, or the default for an unknown tag.
    public int GetUpgradeEffect(string tag, int defaultEffect = 0)
    {
        UpgradeInfo info = Find(tag);
        return info != null ? info.Upgrade.Tiers[info.Stage].Effect : defaultEffect;
    }

    // The owned stage, or -1 for an unknown tag.
    public int GetUpgradeStage(string tag)
    {
        UpgradeInfo info = Find(tag);
        return info != null ? info.Stage : -1;
    }

    // The cost of the next tier; -1 when there is no higher tier, the default for an unknown tag.
    public int GetUpgradeCost(string tag, int defaultCost = -1)
    {
        UpgradeInfo info = Find(tag);
        if (info == null)
        {
            return defaultCost;
        }
        return info.Stage + 1 < info.Upgrade.Tiers.Count ? info.Upgrade.Tiers[info.Stage + 1].Cost : -1;
    }

    // The nub sprite of a tier, or the default for an unknown tag or a tier without one.
    public Sprite GetUpgradeNub(string tag, int tier, Sprite defaultNub)
    {
        UpgradeInfo info = Find(tag);
        if (info == null || info.Upgrade.Tiers[tier].Nub == null)
        {
            return defaultNub;
        }
        return info.Upgrade.Tiers[tier].Nub;
    }

    /// <summary>
    /// Moves to the next tier and saves the stage; does nothing at the highest tier. The cost is
    /// paid by the caller.
    /// </summary>
    public void UpgradeUpgrade(string tag)
    {
        UpgradeInfo info = Find(tag);
        if (info != null && info.Stage + 1 < info.Upgrade.Tiers.Count)
        {
            info.Stage++;
            Singleton<ReadWriteSaveManager>.Instance.SetData(upgradeSaveTagPrefix + tag, info.Stage, true);
        }
    }

    private UpgradeInfo Find(string tag)
    {
        if (!isPulled)
        {
            Pull();
        }
        for (int i = 0; i < UpgradeInfos.Count; i++)
        {
            if (UpgradeInfos[i].Upgrade.Tag == tag)
            {
                return UpgradeInfos[i];
            }
        }
        return null;
    }
}
