/*
 * Tints every Image and Text under the button and scales the button on hover with DOTween, driven
 * by pointer events and a per-frame check of Interactable. Awake records the original scale and
 * each child's starting color, and every state tint from the ButtonStyle is multiplied by those
 * originals, so tints never build on one another. After Awake resets currentState to Unset,
 * DoColorTransition is the only writer of it and ignores requests for the state already shown.
 * Open and Close share the open flag so grow and shrink tweens alternate, and clicks invoke
 * buttonPush, optionally only in listed UI states.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler
{
    [SerializeField] private ButtonStyle buttonStyle;
    /// <summary>
    /// When set, the Image on the button's own GameObject keeps its color and only the other
    /// graphics are tinted.
    /// </summary>
    [SerializeField] private bool ignoreButtonImage;
    public bool Interactable = true;

    /// <summary>
    /// If empty, every click fires buttonPush; otherwise a click fires it only while
    /// StateManager.StateUI equals one of these entries.
    /// </summary>
    [SerializeField]
    private List<StateUI> pushableStates;

    [SerializeField]
    private UnityEvent buttonPush = new UnityEvent();

    /// <summary>
    /// Unset differs from every real state, so the first DoColorTransition call from Awake is not
    /// skipped and actually applies the Normal tint.
    /// </summary>
    private enum buttonStates
    {
        Unset,
        Normal,
        Disabled,
        Highlighted,
        Pressed
    }
    private buttonStates currentState;

    private RectTransform rectTransform;
    private Image[] childrenImages;
    private Text[] childrenText;

    private Color[] childrenImagesOriginalColors;
    private Color[] childrenTextOriginalColors;
    private Color targetColor;

    private Vector3 originalScale;

    /// <summary>
    /// True while the enlarged hover scale is in effect; Open and Close each check and flip it, so
    /// repeated enter or exit events don't restart the same tween.
    /// </summary>
    private bool open;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        originalScale = rectTransform.localScale;

        currentState = buttonStates.Unset;

        // GetComponentsInChildren also returns components on this GameObject and, by default,
        // skips objects that are inactive at Awake, so those are never tinted.
        childrenImages = GetComponentsInChildren<Image>();
        childrenText = GetComponentsInChildren<Text>();

        // Original colors are kept index-aligned with childrenImages and childrenText, so each
        // tint is computed from the captured base color and not from a half-finished tween.
        childrenImagesOriginalColors = new Color[childrenImages.Length];
        for (int i = 0; i < childrenImages.Length; i++)
        {
            childrenImagesOriginalColors[i] = childrenImages[i].color;
        }

        childrenTextOriginalColors = new Color[childrenText.Length];
        for (int i = 0; i < childrenText.Length; i++)
        {
            childrenTextOriginalColors[i] = childrenText[i].color;
        }

        DoColorTransition(buttonStates.Normal, true);
    }

    private void OnDisable()
    {
        open = false;

        // Completing and killing the running scale tween first stops it from resizing the button
        // after the scale is restored.
        rectTransform.DOKill(true);
        rectTransform.localScale = originalScale;

        DoColorTransition(buttonStates.Normal, true);
    }

    private void Update()
    {
        // Interactable is polled every frame, so setting the public field takes effect without a
        // setter, and disabling also drops the hover scale.
        if (Interactable == false)
        {
            if (currentState != buttonStates.Disabled)
            {
                DoColorTransition(buttonStates.Disabled, false);
            }
            if (open == true)
            {
                Close();
            }
        }
        else
        {
            // Re-enabling always returns to Normal, even with the pointer over the button;
            // Highlighted comes back only on the next pointer enter.
            if (currentState == buttonStates.Disabled)
            {
                DoColorTransition(buttonStates.Normal, false);
            }
        }
    }

    private void Open()
    {
        if (buttonStyle != null && open == false && buttonStyle.ClickEffect.Active == true && Interactable == true)
        {
            open = true;
            // The target is the absolute ClickEffect size with the sign of each original axis, so
            // a mirrored button stays mirrored: original scale (-1, 1, 1) and Size 1.1 give (-1.1,
            // 1.1, 1.1).
            rectTransform.DOScale(new Vector3(buttonStyle.ClickEffect.Size * Mathf.Sign(originalScale.x), buttonStyle.ClickEffect.Size * Mathf.Sign(originalScale.y), buttonStyle.ClickEffect.Size * Mathf.Sign(originalScale.z)), buttonStyle.ClickEffect.ToTime).SetEase(buttonStyle.ClickEffect.ToEase).SetUpdate(true);
        }
    }

    private void Close()
    {
        // Close does not check Interactable, which lets Update shrink a button that has just been
        // disabled.
        if (buttonStyle != null && open == true && buttonStyle.ClickEffect.Active == true)
        {
            open = false;
            // SetUpdate(true) runs the tween on unscaled time, so it still plays while
            // Time.timeScale is zero.
            rectTransform.DOScale(originalScale, buttonStyle.ClickEffect.OutTime).SetEase(buttonStyle.ClickEffect.OutEase).SetUpdate(true);
        }
    }

    private void DoColorTransition(buttonStates state, bool instant)
    {
        // Update calls this every frame while disabled, and this guard keeps those calls from
        // restarting the tweens.
        if (currentState != state)
        {
            currentState = state;

            // Without a ButtonStyle the state still changes, but no colors are touched.
            if (buttonStyle != null)
            {
                switch (state)
                {
                    case buttonStates.Normal:
                        targetColor = buttonStyle.ColorBlock.normalColor;
                        break;
                    case buttonStates.Disabled:
                        targetColor = buttonStyle.ColorBlock.disabledColor;
                        break;
                    case buttonStates.Highlighted:
                        targetColor = buttonStyle.ColorBlock.highlightedColor;
                        break;
                    case buttonStates.Pressed:
                        targetColor = buttonStyle.ColorBlock.pressedColor;
                        break;
                }

                for (int i = 0; i < childrenImages.Length; i++)
                {
                    if (childrenImages[i] == GetComponent<Image>() && ignoreButtonImage)
                    {
                        continue;
                    }
                    childrenImages[i].DOKill();
                    // The target is the original color times the state color per channel: original
                    // white with a pressed color of (0.5, 0.5, 0.5, 1) fades to mid grey, while
                    // original red (1, 0, 0, 1) becomes (0.5, 0, 0, 1).
                    childrenImages[i].DOColor(childrenImagesOriginalColors[i] * targetColor, buttonStyle.ColorBlock.fadeDuration).SetEase(buttonStyle.ColorEase).SetUpdate(true);
                }

                for (int i = 0; i < childrenText.Length; i++)
                {
                    childrenText[i].DOKill();
                    childrenText[i].DOColor(childrenTextOriginalColors[i] * targetColor, buttonStyle.ColorBlock.fadeDuration).SetEase(buttonStyle.ColorEase).SetUpdate(true);

                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Interactable == true)
        {
            DoColorTransition(buttonStates.Highlighted, false);
            Open();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Interactable == true)
        {
            DoColorTransition(buttonStates.Normal, false);
            Close();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Interactable == true)
        {
            if (pushableStates.Count > 0)
            {
                foreach (StateUI state in pushableStates)
                {
                    // Breaking on the first match means buttonPush fires at most once per click,
                    // even if the list holds duplicates.
                    if (StateManager.StateUI == state)
                    {
                        buttonPush.Invoke();
                        break;
                    }
                }
            }
            else
            {
                buttonPush.Invoke();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Interactable == true)
        {
            // The click itself does not change the tint, so Pressed stays until a pointer exit or
            // a change of Interactable.
            DoColorTransition(buttonStates.Pressed, false);
        }
    }
}
