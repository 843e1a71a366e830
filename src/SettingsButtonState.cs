using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One state of a settings button: whether it shows as on, its tool tip and icon, and what
/// entering it does.
/// </summary>
[Serializable]
public class SettingsButtonState
{
    public bool Enabled;
    public string ToolTip;
    public Sprite Icon;
    public UnityEvent OnState;
}
