using UnityEngine;

public class BankManager : Singleton<BankManager>
{
    [SerializeField] private int minCurrencyReward = 5;
    [SerializeField] private int maxCurrencyReward = 10;

    protected BankManager() { }

    /// <summary>
    /// The balance is kept in save data under "stats_currency", with 0 as the default. The sign of
    /// increment is not checked.
    /// </summary>
    public void Deposit(int increment)
    {
        // Retreive the current currency data from game state storage
        int current = ReadWriteSaveManager.Instance.GetData("stats_currency", 0, false);

        // Update the current currency data
        ReadWriteSaveManager.Instance.SetData("stats_currency", current + increment, true);
    }
    /// <summary>
    /// Returns false and leaves the balance untouched when it is less than amount.
    /// </summary>
    public bool Withdraw(int amount)
    {
        // Retreive the current currency data from game state storage
        int current = ReadWriteSaveManager.Instance.GetData("stats_currency", 0, false);

        if (current >= amount)
        {
            // Update the current currency data
            ReadWriteSaveManager.Instance.SetData("stats_currency", current - amount, true);
            return true;
        }
        return false;
    }

    public int GetAdReward()
    {
        // The integer Random.Range excludes its max, hence the +1. With 5 to 10 and a multiplier
        // of 2, the reward is an even value from 10 to 20.
        return Random.Range(minCurrencyReward, maxCurrencyReward + 1) * UpgradeManager.Instance.GetUpgradeEffect("gem multiplier", 1);
    }
}
