using DG.Tweening;
using UnityEngine;

/// <summary>
/// Refreshes the panels, header and title screen to the current UI state, and pops UI elements.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    [Header("Properties")]
    // Seconds a panel takes to slide on or off screen
    public float PanelTime = 0.3f;
    // Scale a popped element grows to, relative to its resting scale
    [SerializeField] private float popSize = 1.2f;
    // Seconds a pop takes to grow, and again to shrink back
    [SerializeField] private float popTime = 0.1f;

    [Header("References")]
    [SerializeField] private PanelManager panelManager;
    [SerializeField] private HeaderController headerController;
    [SerializeField] private TitleManager titleManager;

    protected UIManager() { }

    public void Refresh(UpdateMode updateMode)
    {
        panelManager.Refresh(updateMode);
        headerController.Refresh();
        titleManager.Refresh();
    }

    /// <summary>
    /// A short scale pulse in unscaled time. UI elements rest at a scale of 1 (or -1 when
    /// mirrored), so a pop started during another pop still returns there.
    /// </summary>
    public void Pop(RectTransform rectTransform)
    {
        Vector3 scale = rectTransform.localScale;
        Vector3 rest = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), Mathf.Sign(scale.z));
        rectTransform.DOKill();
        rectTransform.DOScale(rest * popSize, popTime).SetUpdate(true).OnComplete(() =>
            rectTransform.DOScale(rest, popTime).SetUpdate(true));
    }
}
