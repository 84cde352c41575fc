/*
 * Ties shooting to the weapon's burn state. Instead of using its own Type, it registers
 * BeforeShoot on BEFORE_SHOOT and AfterShoot on AFTER_SHOOT. While the primary weapon is burning,
 * BeforeShoot adds three named stat modifiers to the shooter's skill system and clears
 * isBurnDependant for that shot. When the weapon is not burning, it removes those modifiers by
 * name. AfterShoot restores isBurnDependant after every shot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Skill_WarmBlood : DTCModifierEvent
{
    /// <summary>
    /// The base is given type NONE and an empty action; the behaviour lives in the handlers that
    /// Attach registers.
    /// </summary>
    public Skill_WarmBlood(string name, string description) : base(ModifierEventType.NONE, (o, m, mha) => { }) {
        Name = name;
        Description = description;
    }

    public void BeforeShoot(GameObject go, ModifierHandlerArgs args) {
        Gladiator gl = go.GetComponent<Gladiator>();
        if (gl == null) return;

        // The "secondaryweapon" entry must exist as a boxed bool. Secondary-weapon shots leave the
        // modifiers exactly as they are.
        bool secondary = (bool)args.OptionalParameters["secondaryweapon"];
        if (secondary) return;

        // The presence of the SlowerShoot modifier alone decides whether the set was already
        // added, so the three stats are added only once while burning continues.
        IModifier modifier = gl.SkillSystem.GetModifierByName("Skill_WarmBlood_SlowerShoot");

        if (gl.weaponIsBurning && gl.WeaponPrimary.CurrentWeaponData != null) {
            gl.WeaponPrimary.isBurnDependant = false;

            if (modifier == null) {
                // With UseSuperValue, delay and inaccuracy rise by 0.5 and multi-bullet inaccuracy
                // by 1.0; without it, they rise by 1 and 2.
                float pourc = (UseSuperValue ? 0.5f : 1f);

                gl.SkillSystem.AddModifier(new BasicModifierStat("Skill_WarmBlood_SlowerShoot", "", ModifierStatType.BULLET_DELAY, BasicModifierStat_UpdateType.POURC, pourc, 1));
                gl.SkillSystem.AddModifier(new BasicModifierStat("Skill_WarmBlood_Inaccuracy", "", ModifierStatType.INACCURACY, BasicModifierStat_UpdateType.POURC, pourc, 1));
                gl.SkillSystem.AddModifier(new BasicModifierStat("Skill_WarmBlood_MultiInaccuracy", "", ModifierStatType.MULTIPLE_BULLET_INACCURACY, BasicModifierStat_UpdateType.POURC, pourc * 2f, 1));
            }
        } else {
            // Each name is looked up and removed only if present, so repeated non-burning shots
            // change nothing.
            modifier = gl.SkillSystem.GetModifierByName("Skill_WarmBlood_SlowerShoot");
            if (modifier != null) gl.SkillSystem.RemoveModifier(modifier);

            modifier = gl.SkillSystem.GetModifierByName("Skill_WarmBlood_Size");
            if (modifier != null) gl.SkillSystem.RemoveModifier(modifier);

            modifier = gl.SkillSystem.GetModifierByName("Skill_WarmBlood_Inaccuracy");
            if (modifier != null) gl.SkillSystem.RemoveModifier(modifier);

            modifier = gl.SkillSystem.GetModifierByName("Skill_WarmBlood_MultiInaccuracy");
            if (modifier != null) gl.SkillSystem.RemoveModifier(modifier);
        }
    }

    public void AfterShoot(GameObject go, ModifierHandlerArgs args) {
        Gladiator gl = go.GetComponent<Gladiator>();
        if (gl == null) return;

        // Runs after every shot, including secondary shots and shots without burning. It does not
        // check WeaponPrimary for null.
        gl.WeaponPrimary.isBurnDependant = true;
    }

    public override void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler) {
        if (!eventsHandler.ContainsKey(ModifierEventType.BEFORE_SHOOT)) eventsHandler.Add(ModifierEventType.BEFORE_SHOOT, null);
        eventsHandler[ModifierEventType.BEFORE_SHOOT] += BeforeShoot;

        if (!eventsHandler.ContainsKey(ModifierEventType.AFTER_SHOOT)) eventsHandler.Add(ModifierEventType.AFTER_SHOOT, null);
        eventsHandler[ModifierEventType.AFTER_SHOOT] += AfterShoot;
    }

    public override void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler) {
        // Indexes the keys directly, so Detach requires Attach to have run first; a missing key
        // throws.
        eventsHandler[ModifierEventType.BEFORE_SHOOT] -= BeforeShoot;
        eventsHandler[ModifierEventType.AFTER_SHOOT] -= AfterShoot;
    }
}
