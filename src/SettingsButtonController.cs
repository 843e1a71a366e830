/*
 * Cycles a settings button through its configured states, showing each state's tooltip and icon,
 * plus a slash when that state is not enabled. Cycle advances with wraparound, invokes the new
 * state's OnState event and plays a click sound. SetButtonState only changes the visuals and never
 * invokes OnState. The states list must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsButtonController : MonoBehaviour
{
    [Header("States")]
    [SerializeField] private List<SettingsButtonState> states;
    private int currentState = 0;

    [Header("References")]
    [SerializeField] private Text toolTipText;
    [SerializeField] private Image iconImage;
    [SerializeField] private GameObject slashObject;

    public void Start()
    {
        UpdateVisual();
    }

    public void UpdateVisual()
    {
        slashObject.SetActive(!states[currentState].Enabled);
        toolTipText.text = states[currentState].ToolTip;
        iconImage.sprite = states[currentState].Icon;
    }

    public void Cycle()
    {
        currentState++;
        if (currentState >= states.Count)
        {
            currentState = 0;
        }
        states[currentState].OnState.Invoke();
        UpdateVisual();

        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide", false);
        AudioManager.RenderAudio();
    }

    public void SetButtonState(int state)
    {
        // Out-of-range values fall back to state 0: with 3 states, both 5 and -2 select state 0.
        currentState = state;
        if (currentState >= states.Count)
        {
            currentState = 0;
        }
        else if (currentState <= 0)
        {
            currentState = 0;
        }
        UpdateVisual();
    }
}
