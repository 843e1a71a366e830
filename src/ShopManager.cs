/*
 * Shows one upgrade at a time from UpgradeManager.UpgradeInfos and buys its next stage. Next and
 * Back step CurrentItem, and Refresh wraps it around the list, redraws name, description and icon
 * only when the index changed, and sets the buy button from the next-stage cost and the saved
 * currency. lastCurrentItem remembers the last drawn index, so OnEnable resets it to -1 to force a
 * full redraw. UpgradeUpgrade withdraws the cost through BankManager, applies the upgrade, redraws
 * and sends an analytics event naming the upgrade and its stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    [Header("Shop")]
    public int CurrentItem;

    [Header("Elements")]
    [SerializeField] private Text upgradeNameText;
    [SerializeField] private Text upgradeDescriptionText;
    [SerializeField] private ButtonController upgradeButtonController;
    [SerializeField] private Text upgradeButtonText;
    [SerializeField] private Text upgradeCostText;
    [SerializeField] private GameObject upgradeCostObject;
    [SerializeField] private GameObject upgradeMaxObject;
    [SerializeField] private Image upgradeIconBorderImage;
    [SerializeField] private Image upgradeIconImage;
    [SerializeField] private UpgradeIndicatorManager upgradeIndicatorManager;
    [SerializeField] private RectTransform CycleRightButton;
    [SerializeField] private RectTransform CycleLeftButton;

    /// <summary>
    /// -1 never equals a valid index, so the next Refresh always assigns texts and icon.
    /// </summary>
    private int lastCurrentItem = -1;

    private void OnEnable()
    {
        CurrentItem = 0;
        lastCurrentItem = -1;
        Refresh(false);
        // The indicator reads CurrentItem, so it runs after Refresh has wrapped the index into
        // range.
        upgradeIndicatorManager.Initialize();
    }

    public void Refresh(bool pop)
    {
        // Corrects a single step past either end, matching the ±1 moves of Next and Back; with 5
        // upgrades, Next from 4 gives 5, which becomes 0, and Back from 0 gives -1, which becomes
        // 4.
        if (CurrentItem >= Singleton<UpgradeManager>.Instance.UpgradeInfos.Count)
        {
            CurrentItem = 0;
        }
        else if (CurrentItem < 0)
        {
            CurrentItem = Singleton<UpgradeManager>.Instance.UpgradeInfos.Count - 1;
        }

        // Text, icon and arrow pops happen only when the item changed, while the button pop below
        // happens on every popped refresh.
        if (lastCurrentItem != CurrentItem)
        {
            upgradeNameText.text = Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title;
            upgradeDescriptionText.text = Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Description;
            upgradeIconImage.sprite = Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Icon;
            if (pop)
            {
                Singleton<UIManager>.Instance.Pop(upgradeNameText.GetComponent<RectTransform>());
                Singleton<UIManager>.Instance.Pop(upgradeDescriptionText.GetComponent<RectTransform>());
                Singleton<UIManager>.Instance.Pop(upgradeIconBorderImage.GetComponent<RectTransform>());
                Singleton<UIManager>.Instance.Pop(CycleRightButton);
                Singleton<UIManager>.Instance.Pop(CycleLeftButton);
            }
        }

        var nextStageCost = Singleton<UpgradeManager>.Instance.GetUpgradeCost(Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Tag);
        // A cost of -1 means there is no further stage, so the Max branch hides the cost and
        // disables the button.
        if (nextStageCost != -1)
        {
            upgradeCostObject.gameObject.SetActive(true);
            upgradeMaxObject.gameObject.SetActive(false);
            upgradeButtonText.text = "Upgrade";
            upgradeCostText.text = nextStageCost.ToString();
            // The button is enabled when cost ≤ saved currency; with a cost of 50, a balance of 50
            // enables it and 49 disables it.
            if (nextStageCost > Singleton<ReadWriteSaveManager>.Instance.GetData("stats_currency", 0))
            {
                upgradeButtonController.Interactable = false;
            }
            else
            {
                upgradeButtonController.Interactable = true;
            }
        }
        else
        {
            upgradeButtonText.text = "Max";
            upgradeButtonController.Interactable = false;
            upgradeCostObject.gameObject.SetActive(false);
            upgradeMaxObject.gameObject.SetActive(true);
        }
        if (pop)
        {
            Singleton<UIManager>.Instance.Pop(upgradeButtonController.GetComponent<RectTransform>());
        }

        lastCurrentItem = CurrentItem;
    }

    public void Next()
    {
        CurrentItem++;
        Refresh(true);
        upgradeIndicatorManager.Initialize();
        PlayAudioSwitch();
    }

    public void Back()
    {
        CurrentItem--;
        Refresh(true);
        upgradeIndicatorManager.Initialize();
        PlayAudioSwitch();
    }

    public void PlayAudioSwitch()
    {
        AudioManager.PlaySound("sfx_ui_mnu_shopSlide");
        AudioManager.RenderAudio();
    }

    public void UpgradeUpgrade()
    {
        // Nothing changes unless Withdraw succeeds, and the cost is read before upgrading, so the
        // price paid is the current next-stage cost.
        if (Singleton<BankManager>.Instance.Withdraw(Singleton<UpgradeManager>.Instance.GetUpgradeCost(Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Tag)))
        {
            Singleton<UpgradeManager>.Instance.UpgradeUpgrade(Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Tag);
            // Redrawing after the upgrade picks up the new cost or the Max state.
            Refresh(true);
            upgradeIndicatorManager.Refresh();
            AudioManager.PlaySound("sfx_ui_mnu_shopPurchase");
            AudioManager.RenderAudio();

            #region GameAnalytics
            // Titles are matched exactly, and any other title stays "Unknown".
            var upgradeType = "Unknown";
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Heart Chance Up")
            {
                upgradeType = "HeartChanceUp";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Health Up")
            {
                upgradeType = "HealthUp";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Head Start")
            {
                upgradeType = "HeadStart";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Gem Multiplier")
            {
                upgradeType = "GemMultiplier";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Gem Chance Up")
            {
                upgradeType = "GemChanceUp";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Bomb Chance Down")
            {
                upgradeType = "BombChanceDown";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Upgrade.Title == "Anti-Gravity")
            {
                upgradeType = "AntiGravity";
            }

            // Stage is read after UpgradeUpgrade, so it reflects the level after the purchase;
            // only 1–3 map to words, so a Stage of 2 for "Health Up" sends
            // "Purchases:HealthUp:PurchasedTwo".
            var upgradeSize = "Unknown";
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Stage == 1)
            {
                upgradeSize = "One";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Stage == 2)
            {
                upgradeSize = "Two";
            }
            if (Singleton<UpgradeManager>.Instance.UpgradeInfos[CurrentItem].Stage == 3)
            {
                upgradeSize = "Three";
            }

            GameAnalyticsManager.GameAnalyticsDesignEvent("Purchases:" + upgradeType + ":Purchased" + upgradeSize);
            #endregion
        }
    }
}
