using System;
using UnityEngine;

/// <summary>
/// A hint of the playable tutorial, found by its key and shown once.
/// </summary>
[Serializable]
public class TutorialInfo
{
    public string Key;
    [TextArea]
    public string Message;
    public bool IsBeenShown;

    public bool IsShouldBeShown
    {
        get { return !IsBeenShown; }
    }
}
