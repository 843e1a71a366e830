/*
 * Draws one nub per upgrade stage for the shop's current item and fills the nubs for stages
 * already bought. Initialize destroys the old nubs, lays out new ones side by side across the
 * parent using anchors, and then calls Refresh. Refresh gives bought stages their stage sprite and
 * sets the rest to the empty sprite. Both read ShopManager.CurrentItem, so the shop must have
 * wrapped its index first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeIndicatorManager : MonoBehaviour
{
    [SerializeField] private GameObject nub;
    [SerializeField] private Sprite nubDefault;
    [SerializeField] private Sprite nubEmpty;
    [SerializeField] private ShopManager shopManager;

    private List<Image> nubs = new List<Image>();

    public void Initialize()
    {
        Delete();
        // One nub per tier after the first; 4 tiers give 3 nubs, each 1/3 wide, anchored at [0,
        // 0.333], [0.333, 0.667] and [0.667, 1]. With a single tier the count is 0 and the loop
        // creates nothing.
        var numberOfNubs = Singleton<UpgradeManager>.Instance.UpgradeInfos[shopManager.CurrentItem].Upgrade.Tiers.Count - 1;
        var slotSize = 1f / numberOfNubs;
        for (int i = 1; i <= numberOfNubs; i++)
        {
            var nubGO = Instantiate(nub, gameObject.transform);
            nubs.Add(nubGO.GetComponent<Image>());
            nubGO.GetComponent<RectTransform>().anchorMin = new Vector2(slotSize * (i - 1), 0f);
            // The clamp keeps the right anchor from passing 1 through float rounding.
            nubGO.GetComponent<RectTransform>().anchorMax = new Vector2(Mathf.Clamp(nubGO.GetComponent<RectTransform>().anchorMin.x + slotSize, 0f, 1f), 1f);
            Singleton<UIManager>.Instance.Pop(nubGO.GetComponent<RectTransform>());
        }
        Refresh();
    }

    public void Refresh()
    {
        var stage = Singleton<UpgradeManager>.Instance.UpgradeInfos[shopManager.CurrentItem].Stage;
        // A stage of -1 leaves every sprite as it is.
        if (stage != -1)
        {
            for (int i = 0; i < nubs.Count; i++)
            {
                // The first `stage` nubs count as bought; with stage 2, nubs 0 and 1 are filled. A
                // nub is replaced and popped only while it still shows nubEmpty, so filled nubs do
                // not pop again.
                if (i <= stage - 1)
                {
                    if (nubs[i].sprite == nubEmpty)
                    {
                        nubs[i].sprite = Singleton<UpgradeManager>.Instance.GetUpgradeNub(Singleton<UpgradeManager>.Instance.UpgradeInfos[shopManager.CurrentItem].Upgrade.Tag, i + 1, nubDefault);
                        Singleton<UIManager>.Instance.Pop(nubs[i].GetComponent<RectTransform>());
                    }
                }
                else
                {
                    nubs[i].sprite = nubEmpty;
                }
            }
        }
    }

    public void Delete()
    {
        for (int i = 0; i < nubs.Count; i++)
        {
            Destroy(nubs[i].gameObject);
        }
        // The list is replaced after the objects are destroyed, so it never holds references to
        // destroyed nubs.
        nubs = new List<Image>();
    }
}
