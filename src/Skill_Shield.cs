/*
 * Skill that grants a shield which absorbs a set number of hits: one, or two with the super value.
 * While shieldLevel is above zero the gladiator holds one extra invincibility level. Each hit
 * spends one charge and resets the regen timer, and once the charges are gone the level is
 * removed. The shield refills only after the gladiator's RegenTimer finishes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Skill_Shield : DTCModifierEvent
{
    /// <summary>
    /// Charges left. It starts at 0, so the first shield comes only once RegenTimer is done.
    /// </summary>
    private int shieldLevel;
    private bool isProtected;

    public Skill_Shield(string name, string description) : base(ModifierEventType.NONE, (o, me, mha) =>
    {
    })
    {
        Name = name;
        Description = description;
        isProtected = false;
    }

    public void UpdateEvent(GameObject go, ModifierHandlerArgs args)
    {
        int maxLevel = UseSuperValue ? 2 : 1;
        // The invincibility level is removed on the update after the last charge is spent, not
        // inside OnHit.
        if (isProtected && shieldLevel <= 0)
        {
            isProtected = false;
            var glad = go.GetComponent<Gladiator>();
            glad.InvincibilityLevel = glad.InvincibilityLevel - 1;
        }

        if (!isProtected && shieldLevel < maxLevel && go.GetComponent<Gladiator>() != null
            && go.GetComponent<Gladiator>().RegenTimer.IsDone())
        {
            isProtected = true;
            var glad = go.GetComponent<Gladiator>();
            glad.InvincibilityLevel = glad.InvincibilityLevel + 1;
            // A refill always restores the full count, for example 2 charges with the super value.
            shieldLevel = maxLevel;
        }
    }

    public void OnHit(GameObject go, ModifierHandlerArgs args)
    {
        // Hits taken with no charges left do not reset RegenTimer, so a refill that is already
        // pending is not delayed.
        if (shieldLevel > 0)
        {
            shieldLevel--;
            var glad = go.GetComponent<Gladiator>();
            glad.RegenTimer.Reset();
        }
    }

    public override void Attach(
        Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler,
        Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        if (!eventsHandler.ContainsKey(ModifierEventType.ON_UPDATE))
            eventsHandler.Add(ModifierEventType.ON_UPDATE, null);
        eventsHandler[ModifierEventType.ON_UPDATE] += UpdateEvent;

        if (!eventsHandler.ContainsKey(ModifierEventType.ON_VICTIM_HIT))
            eventsHandler.Add(ModifierEventType.ON_VICTIM_HIT, null);
        eventsHandler[ModifierEventType.ON_VICTIM_HIT] += OnHit;
    }

    public override void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler,
        Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        eventsHandler[ModifierEventType.ON_UPDATE] -= UpdateEvent;
        eventsHandler[ModifierEventType.ON_VICTIM_HIT] -= OnHit;
    }
}
