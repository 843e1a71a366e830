using System;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// How a button looks: the scale it grows to under the pointer and the tints of its states.
/// </summary>
[Serializable]
public class ButtonStyle
{
    public Click ClickEffect;
    public ColorBlock ColorBlock;
    public Ease ColorEase;

    [Serializable]
    public class Click
    {
        public bool Active;
        public float Size;
        public float ToTime;
        public Ease ToEase;
        public float OutTime;
        public Ease OutEase;
    }
}
