using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop upgrade. Tiers[0] is the base level the player starts with; each later tier is bought
/// for its cost and gives its effect.
/// </summary>
[Serializable]
public class Upgrade
{
    public string Tag;
    public string Title;
    [TextArea]
    public string Description;
    public Sprite Icon;
    public List<Tier> Tiers;

    [Serializable]
    public class Tier
    {
        public int Cost;
        public int Effect;
        public Sprite Nub;
    }
}
