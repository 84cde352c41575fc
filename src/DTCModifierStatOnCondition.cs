/*
 * Stat modifier whose value counts only while a condition holds. UpdateValue re-evaluates the
 * condition against the author before the base update runs, and BaseValue reports 0 whenever the
 * last result was false.
 */
using UnityEngine;

[System.Serializable]
public class DTCModifierStatOnCondition : DTCModifierStat
{
    private System.Func<GameObject, ModifierHandlerArgs, bool> condition;
    /// <summary>
    /// Starts false, so BaseValue is 0 until a GameObject author has been checked at least once.
    /// </summary>
    private bool isValidate;

    public DTCModifierStatOnCondition(ModifierStatType type, BasicModifierStat_UpdateType updateType,
        float baseValue, float superValue, System.Func<GameObject, ModifierHandlerArgs, bool> condition)
        : base(type, updateType, baseValue, superValue)
    {
        this.condition   = condition;
    }

    public override float BaseValue
    {
        // Only the getter is overridden, so writes still go to DTCModifierStat's setter and its
        // active value.
        get { return isValidate ? base.BaseValue : 0; }
    }

    public override void UpdateValue(ref float value, object author, ModifierHandlerArgs args)
    {
        // When the author is null or is not a GameObject, the previous result is kept.
        if (author != null && author is GameObject)
        {
            var authorGO = (GameObject) author;
            isValidate = condition(authorGO, args);
        }

        base.UpdateValue(ref value, author, args);
    }
}
