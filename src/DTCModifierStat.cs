/*
 * Stat modifier that stores two values, a normal one and a super one, and serves whichever
 * UseSuperValue selects through BaseValue. A "Temporary" group can be set through the longer
 * constructor.
 */
using UnityEngine;

[System.Serializable]
public class DTCModifierStat : BasicModifierStat, IDTCModifier
{
    private float baseValue;
    private float superValue;

    public DTCModifierStat(ModifierStatType type, BasicModifierStat_UpdateType updateType,
        float baseValue, float superValue, bool temporary) : this(type, updateType, baseValue, superValue)
    {
        if (temporary)
            Group = "Temporary";
    }

    public DTCModifierStat(ModifierStatType type, BasicModifierStat_UpdateType updateType,
        float baseValue, float superValue) : base(string.Empty, string.Empty, type, updateType, 0f, 1)
    {
        UseSuperValue = false;
        this.baseValue   = baseValue;
        this.superValue = superValue;
    }

    public bool UseSuperValue { get; set; }

    public override float BaseValue
    {
        get
        {
            return UseSuperValue ? this.superValue : this.baseValue;
        }
        // Writes only the value that is currently active, so the other value is kept for when the
        // flag flips.
        set
        {
            if (UseSuperValue)
                this.superValue = value;
            else 
                this.baseValue = value;
        }
    }

    /// <summary>
    /// Unlike the BaseValue setter, this sets both values whatever the flag is.
    /// </summary>
    public void SetValue(float baseValue, float superValue)
    {
        this.baseValue = baseValue;
        this.superValue = superValue;
    }
}
