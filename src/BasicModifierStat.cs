/*
 * Changes a float stat by a base value scaled by the modifier level, in one of three ways fixed at
 * construction: adding, multiplying or scaling by a percentage, with UpdateValue editing the value
 * passed by reference.
 */
using UnityEngine;

[System.Serializable]
public class BasicModifierStat : ModifierStat
{
    private float _baseValue;
    private BasicModifierStat_UpdateType updateType;

    /// <summary>
    /// Without an explicit delay, -1 is handed to the base constructor.
    /// </summary>
    public BasicModifierStat(string name, string description, ModifierStatType type, BasicModifierStat_UpdateType updateType, float baseValue, int level) : this(name, description, type, updateType, baseValue, level, -1) { }

    public BasicModifierStat(string name, string description, ModifierStatType type, BasicModifierStat_UpdateType updateType, float baseValue, int level, float delay) : base(name, description, type, level, delay)
    {
        this._baseValue = baseValue;
        this.updateType = updateType;
    }



    public virtual float BaseValue {
        get {
            return _baseValue;
        }
        set {
            _baseValue = value;
        }
    }

    public override void UpdateValue(ref float value, object author, ModifierHandlerArgs args)
    {
        // For example, a base of 0.1 at level 3 gives m = 0.3.
        float value_Modifier = BaseValue * Level;
        switch (updateType)
        {
            case BasicModifierStat_UpdateType.ADD:
                value += value_Modifier;
                break;
            case BasicModifierStat_UpdateType.MULT:
                value *= value_Modifier;
                break;
            // A positive m multiplies by 1 + m and a negative m divides by 1 + |m|, so equal
            // magnitudes undo each other: with m = 0.5, 100 becomes 150, and 150 with m = -0.5
            // goes back to 100. A positive value never turns negative.
            case BasicModifierStat_UpdateType.POURC:

                float calcul;
                if (value_Modifier < 0)
                {
                    calcul = 1.0f / (1 + -1 * value_Modifier);
                }
                else
                {
                    calcul = 1.0f + value_Modifier;
                }
                value *= calcul;
                break;
        }
    }

    public override void OnStart(GameObject author)
    {

    }

    public override void OnEnd(GameObject author)
    {

    }
}
