/*
 * Flags the shop button when upgrades are affordable. Each time it is enabled, it counts the
 * upgrades whose cost is not -1 and is at most the saved stats_currency, and for any such upgrade
 * it switches the sprite and shows the bulb and a count text. Update wobbles that text on unscaled
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButtonController : MonoBehaviour
{
    [SerializeField] private Sprite buttonSpriteNotification;
    [SerializeField] private Sprite buttonSpriteInactive;
    [SerializeField] private GameObject notificationBulb;
    [SerializeField] private Text notificationText;
    private Image image;
    [SerializeField] private string notificationTextString = "NEW!";
    [SerializeField] private float notificationTextDefaultRotation = 15f;
    [SerializeField] private float notificationTextRotationAmount = 5f;
    [SerializeField] private float notificationTextRotationFrequency = 0.5f;

    private void OnEnable()
    {
        // The Image is looked up only on the first enable and then cached.
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        notificationBulb.SetActive(false);
        image.sprite = buttonSpriteInactive;

        int upgrades = 0;
        foreach (UpgradeInfo upgrade in Singleton<UpgradeManager>.Instance.UpgradeInfos)
        {
            // -1 is passed as the default, and a returned -1 is skipped by the check below.
            int cost = Singleton<UpgradeManager>.Instance.GetUpgradeCost(upgrade.Upgrade.Tag, -1);

            if (cost != -1 && cost <= ReadWriteSaveManager.Instance.GetData("stats_currency", 0))
            {
                notificationBulb.SetActive(true);
                image.sprite = buttonSpriteNotification;
                upgrades += 1;
            }
        }
        // Two affordable upgrades give "2 NEW!"; the text is shown only with the bulb, so a count
        // of zero stays hidden.
        notificationText.text = upgrades + " " + notificationTextString;
        notificationText.gameObject.SetActive(notificationBulb.activeSelf);
    }

    private void Update()
    {
        if (notificationText.IsActive())
        {
            notificationText.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, notificationTextDefaultRotation + Mathf.Sin(Time.unscaledTime * notificationTextRotationFrequency) * notificationTextRotationAmount);
        }
    }
}
