using System;
using UnityEngine;

/// <summary>
/// A modifier that changes one stat of type Type each time it is queried.
/// </summary>
[System.Serializable]
public abstract class ModifierStat : ModifierWithLevel
{
    public ModifierStat(string name, string description, ModifierStatType type, int level, float delay) : base(name, description, level, delay)
    {
        this.Type = type;
    }

    public ModifierStatType Type { get; private set; }
    
    /// <summary>
    /// Implementations change value in place and are chained with the other modifiers of the same
    /// stat.
    /// </summary>
    public abstract void UpdateValue(ref float value, object author, ModifierHandlerArgs args);
}
