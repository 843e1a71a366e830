/*
 * Hit points for the payload, capped at the "health up" upgrade effect. Dropping to zero calls
 * Kill, which hides the payload and stops the run with one of three stop types.
 */
using System;

[Serializable]
public class Health
{
    public int Current;

    public bool IsDead;

    public void Hurt(int amount)
    {
        // With Current 2, Hurt(3) gives -1, and Kill then sets it back to 0.
        Current -= amount;

        if (Current <= 0)
        {
            Kill();
        }
    }

    public void Heal(int amount)
    {
        Current += amount;
        // With a cap of 3, Current 2 healed by 5 becomes 3.
        if (Current > Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3))
        {
            Current = Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3);
        }

        if (Singleton<HeartsManager>.Instance != null)
        {
            Singleton<HeartsManager>.Instance.Refresh(Current);
        }
    }

    public void Heal()
    {
        // Refills to the cap and re-initializes the hearts display with the maximum instead of
        // only refreshing it.
        Current = Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3);

        if (Singleton<HeartsManager>.Instance != null)
        {
            Singleton<HeartsManager>.Instance.Initialize(Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3));
        }
    }

    public void Kill()
    {
        Current = 0;
        IsDead = true;
        Singleton<PayloadController>.Instance.ToggleOnScreen(false);

        // A revive offer takes priority; the high score is only checked when no revive is
        // available.
        if (Singleton<ProgressionManager>.Instance.IsReviveAvailable())
        {
            Singleton<ProgressionManager>.Instance.StopRun(ProgressionManager.StopType.OfferToPlayAd);
        }
        else if (Singleton<ProgressionManager>.Instance.IsHighScore())
        {
            Singleton<ProgressionManager>.Instance.StopRun(ProgressionManager.StopType.DieWithHighScore);
        }
        else
        {
            Singleton<ProgressionManager>.Instance.StopRun(ProgressionManager.StopType.DieWithoutHighScore);
        }
    }

    public void Revive()
    {
        Current = Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3);
        // Does not update the hearts display; PayloadController refreshes it after calling this.
        IsDead = false;
    }
}
