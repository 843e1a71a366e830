/*
 * Builds a grid of heart images under a parent object and swaps each between full and empty
 * sprites to show current health. Each time the object is enabled, the heart count is the value
 * UpgradeManager returns for the "health up" upgrade. Initialize destroys the previous hearts
 * first, so calling it again rebuilds the grid instead of adding to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HeartsManager : Singleton<HeartsManager>
{
    [Header("Properties")]
    [SerializeField]
    public int heartsPerRow;

    [Header("References")]
    [SerializeField]
    private GameObject parent;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject heart;

    [Header("Sprites")]
    [SerializeField]
    private Sprite heartFull;
    [SerializeField]
    private Sprite heartEmpty;

    private int heartRows;
    private float heartWidth;
    private float heartHeight;
    private List<Image> heartsImages = new List<Image>();

    protected HeartsManager() { }

    private void OnEnable()
    {
        Initialize(Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3));
    }
    public void Refresh(int currentHearts)
    {
        // Hearts at an index below currentHearts are full and the rest are empty, so 5 hearts with
        // currentHearts 3 show 3 full and 2 empty; every heart is popped, changed or not.
        for (int i = 0; i < heartsImages.Count; i++)
        {
            if (i < currentHearts) heartsImages[i].sprite = heartFull;
            else heartsImages[i].sprite = heartEmpty;

            Singleton<UIManager>.Instance.Pop(heartsImages[i].rectTransform);
        }
    }
    public void Initialize(int hearts)
    {
        Delete();

        // Keeps the row size at least 1, since it is a divisor for the row count and cell width
        // below.
        heartsPerRow = Mathf.Max(heartsPerRow, 1);

        heartRows = (int)Mathf.Ceil((float)hearts / heartsPerRow);

        heartWidth = 1f / heartsPerRow;
        heartHeight = 1f / heartRows;

        for (int i = 1; i <= hearts; i++)
        {
            GameObject newHeart = Instantiate(heart, parent.transform);
            heartsImages.Add(newHeart.GetComponent<Image>());

            // Hearts fill rows right to left, top to bottom, and (i - 1) / heartsPerRow is integer
            // division giving the zero-based row. With 5 hearts and 3 per row there are 2 rows,
            // each cell 1/3 wide and 0.5 high: heart 1 gets anchorMin (2/3, 0.5), heart 3 gets (0,
            // 0.5), and heart 4 wraps to (2/3, 0).
            newHeart.GetComponent<RectTransform>().anchorMin = new Vector2(Mathf.Clamp(1f - ((i - Mathf.Floor((i - 1) / heartsPerRow) * heartsPerRow)) * heartWidth, 0f, 1f), Mathf.Clamp(1f - heartHeight * (Mathf.Ceil((i - 1) / heartsPerRow) + 1f), 0f, 1f));
            newHeart.GetComponent<RectTransform>().anchorMax = new Vector2(Mathf.Clamp(newHeart.GetComponent<RectTransform>().anchorMin.x + heartWidth, 0f, 1f), Mathf.Clamp(newHeart.GetComponent<RectTransform>().anchorMin.y + heartHeight, 0f, 1f));
        }
    }
    public void Delete()
    {
        for (int i = 0; i < heartsImages.Count; i++)
        {
            Destroy(heartsImages[i].gameObject);
        }

        // The list is replaced so the next Initialize or Refresh only sees the new hearts.
        heartsImages = new List<Image>();
    }
}
