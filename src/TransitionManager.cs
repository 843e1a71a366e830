using DG.Tweening;
using UnityEngine;

/// <summary>
/// Hides changes behind a cover: Begin slides the cover in from above, Ready is true once it
/// covers the screen, and End slides it out below and hides it. It runs in unscaled time, so it
/// works while the game is paused.
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
    [Header("Properties")]
    [SerializeField] private float time = 0.4f;
    [SerializeField] private Ease ease;

    [Header("References")]
    // The screen-sized cover, inactive while no transition runs
    [SerializeField] private RectTransform cover;

    public bool Ready { get; private set; }

    protected TransitionManager() { }

    public void Begin()
    {
        Ready = false;
        cover.DOKill();
        cover.gameObject.SetActive(true);
        cover.anchoredPosition = new Vector2(0, ScreenHeight());
        cover.DOAnchorPos(Vector2.zero, time).SetEase(ease).SetUpdate(true).OnComplete(() => Ready = true);
    }

    public void End()
    {
        Ready = false;
        cover.DOKill();
        cover.DOAnchorPos(new Vector2(0, -ScreenHeight()), time).SetEase(ease).SetUpdate(true).OnComplete(() => cover.gameObject.SetActive(false));
    }

    // The screen height in canvas units
    private float ScreenHeight()
    {
        return Screen.height / cover.GetComponentInParent<Canvas>().scaleFactor;
    }
}
