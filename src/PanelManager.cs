/*
 * Slides UI panels on and off screen to match the current UI state. Each Panel lists the StateUI
 * values it belongs to, and Refresh works in three passes: it parks inactive panels off screen,
 * marks each panel visible if StateManager.StateUI is in its list, and then acts only on panels
 * whose visibility differs from isOpen. A panel that opens moves to y = 0, and one that closes
 * moves a screen height up or down. Either move happens at once or as a tween lasting UIManager's
 * PanelTime, and HidePanel deactivates a panel's GameObject only when it is not open.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour
{
    /// <summary>
    /// isVisible is recomputed on every Refresh, while isOpen carries over between calls and
    /// decides whether a panel slides at all.
    /// </summary>
    [System.Serializable]
    public class Panel
    {
        public RectTransform RectTransform;
        public List<StateUI> StateUIs;
        public bool isVisible;
        public bool isOpen;
        /// <summary>
        /// When true, the hidden position is above the screen (positive height) instead of below
        /// it.
        /// </summary>
        public bool hidesUp;
    }

    [Header("Properties")]
    [SerializeField] private Ease ease;

    [Header("Panels")]
    [SerializeField] private List<Panel> panels = new List<Panel>();

    private void Awake()
    {
        for (var i = 0; i < panels.Count; i++)
        {
            // Panels with isOpen left false in the inspector are deactivated here, and ones marked
            // open stay active.
            HidePanel(panels[i]);
        }
    }

    [ContextMenu("Refresh Panels")]
    public void Refresh(UpdateMode updateMode)
    {
        for (var i = 0; i < panels.Count; i++)
        {
            panels[i].isVisible = false;
            if (!panels[i].RectTransform.gameObject.activeSelf)
            {
                // Screen.height is in pixels, so dividing by the canvas scale factor converts it
                // to canvas units; for example, 1920 px at scale factor 2 gives -960.
                var hidePos = -Screen.height / GetComponentInParent<Canvas>().scaleFactor;
                if (panels[i].hidesUp)
                {
                    hidePos = Screen.height / GetComponentInParent<Canvas>().scaleFactor;
                }
                panels[i].RectTransform.anchoredPosition = new Vector2(panels[i].RectTransform.anchoredPosition.x, hidePos);
            }
        }
        for (var i = 0; i < panels.Count; i++)
        {
            for (int j = 0; j < panels[i].StateUIs.Count; j++)
            {
                // A panel is visible if any one of its listed states matches, so the scan stops at
                // the first match.
                if (panels[i].StateUIs[j] == StateManager.StateUI)
                {
                    panels[i].isVisible = true;
                    break;
                }
            }
        }
        for (var i = 0; i < panels.Count; i++)
        {
            // Only changes are acted on, so a panel already open or already closed keeps any tween
            // it is running.
            if (panels[i].isVisible && !panels[i].isOpen)
            {
                // isOpen is set before DOKill completes a running close tween, so the HidePanel in
                // that tween's OnComplete sees the panel as open and leaves it active.
                panels[i].isOpen = true;
                panels[i].RectTransform.gameObject.SetActive(true);
                // Passing true completes any running tween instead of stopping it midway, so the
                // open starts from a settled position.
                panels[i].RectTransform.DOKill(true);
                if (updateMode == UpdateMode.Immediate)
                {
                    panels[i].RectTransform.anchoredPosition = new Vector2(panels[i].RectTransform.anchoredPosition.x, 0);
                }
                else if (updateMode == UpdateMode.Gradual)
                {
                    // SetUpdate with the second argument true makes the tween ignore
                    // Time.timeScale, so panels still slide while game time is scaled to zero.
                    panels[i].RectTransform.DOAnchorPos(new Vector2(panels[i].RectTransform.anchoredPosition.x, 0), Singleton<UIManager>.Instance.PanelTime).SetEase(ease).SetUpdate(UpdateType.Normal, true);
                }
            }
            else if (!panels[i].isVisible && panels[i].isOpen)
            {
                panels[i].isOpen = false;
                var hidePos = -Screen.height / GetComponentInParent<Canvas>().scaleFactor;
                if (panels[i].hidesUp)
                {
                    hidePos = Screen.height / GetComponentInParent<Canvas>().scaleFactor;
                }
                // Completes any running open tween before the close tween starts from its end
                // position.
                panels[i].RectTransform.DOKill(true);
                if (updateMode == UpdateMode.Immediate)
                {
                    panels[i].RectTransform.anchoredPosition = new Vector2(panels[i].RectTransform.anchoredPosition.x, hidePos);
                    HidePanel(panels[i]);
                }
                else if (updateMode == UpdateMode.Gradual)
                {
                    // Captures the Panel object rather than the index, so the completion callback
                    // acts on this panel.
                    var current = panels[i];
                    panels[i].RectTransform.DOAnchorPos(new Vector2(panels[i].RectTransform.anchoredPosition.x, hidePos), Singleton<UIManager>.Instance.PanelTime).SetEase(ease).SetUpdate(UpdateType.Normal, true).OnComplete(() => {
                        // HidePanel checks isOpen again when the tween ends, so a panel reopened
                        // in the meantime stays active.
                        HidePanel(current);
                    });
                }
            }
        }
    }

    private void HidePanel(Panel panel)
    {
        if (!panel.isOpen)
        {
            panel.RectTransform.gameObject.SetActive(false);
            panel.isVisible = false;
        }
    }
}
