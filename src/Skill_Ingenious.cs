/*
 * Skill that carries part of a power-up across death. Just before dying, it records the unfinished
 * power with the most time left and creates a copy at half that time, or the full time with the
 * super value. On the next spawn it hands that copy to the gladiator once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Skill_Ingenious : DTCModifierEvent
{
    public PowerUp newPower;

    /// <summary>
    /// Given type NONE and a no-op action; the behaviour is hooked up through the Attach override.
    /// </summary>
    public Skill_Ingenious(string name, string description) : base(ModifierEventType.NONE, (o, me, mha) =>
            {
                
            })
    {
        this.Name = name;
        this.Description = description;
    }

    public void OnSpawn(GameObject go, ModifierHandlerArgs args)
    {
        var glad = go.GetComponent<Gladiator>();
        if (glad == null || newPower == null)
            return;

        // The stored power is executed and added to the gladiator, then cleared so a later spawn
        // without a new death gives nothing.
        newPower.author = glad;
        newPower.ExecutePower();
        glad.PowerUps.Add(newPower);
        newPower = null;

    }

    public void OnDead(GameObject go, ModifierHandlerArgs args)
    {
        var glad = go.GetComponent<Gladiator>();
        if (glad == null)
            return;

        float timeLeftMax = 0;
        PowerUp currentPower = null;
        // The strict > keeps the first match found walking backwards, so on a tie the
        // highest-indexed power wins. Powers with a time ratio of 0 or less are never chosen.
        for (int i = glad.PowerUps.Count - 1; i >= 0; i--)
        {
            var power = glad.PowerUps[i];
            if (power.timeLeftRatio > timeLeftMax && !power.IsFinish())
            {
                currentPower = power;
                timeLeftMax = power.timeLeftRatio;
            }

        }

        if (currentPower == null)
            return;

        // For example, a ratio of 0.8 gives 0.4 normally, or 0.8 with the super value.
        float newPowerDuration = currentPower.timeLeftRatio * (UseSuperValue ? 1.0f : 0.5f);
        this.newPower = new PowerUp(currentPower.author, currentPower.power, newPowerDuration);
    }
        
    public override void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler,
        Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // A missing key is added with a null handler, because += on a null delegate simply yields
        // the new handler.
        if (!eventsHandler.ContainsKey(ModifierEventType.ON_SPAWN))
            eventsHandler.Add(ModifierEventType.ON_SPAWN, null);
        eventsHandler[ModifierEventType.ON_SPAWN] += OnSpawn;

        if (!eventsHandler.ContainsKey(ModifierEventType.BEFORE_DYING))
            eventsHandler.Add(ModifierEventType.BEFORE_DYING, null);
        eventsHandler[ModifierEventType.BEFORE_DYING] += OnDead;
    }

    public override void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler,
        Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // Detach expects the keys that Attach added to be present.
        eventsHandler[ModifierEventType.ON_SPAWN] -= OnSpawn;

        eventsHandler[ModifierEventType.BEFORE_DYING] -= OnDead;
    }
}
