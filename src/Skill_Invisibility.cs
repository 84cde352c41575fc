/*
 * Skill that turns its author invisible after a stretch without combat and visible again on combat
 * events. On each update a timer runs, and when it finishes the gladiator becomes invisible.
 * Shooting, being hurt or hitting an attacker makes the author visible and resets the timer, so
 * the wait starts over. Spawning makes the author invisible at once. IsInvisible mirrors the state
 * last pushed to the Gladiator.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Skill_Invisibility : DTCModifierEvent
{
    private GameTimer delay;

    public Skill_Invisibility() : base(ModifierEventType.NONE, (o, me, mha) =>
    {

    })
    { 
        this.Name = "Invisibility";
		this.Description = string.Empty;
        this.IsInvisible = false;
        // This 4.0 delay lasts only until the first UpdateEvent, which overwrites it on every
        // call.
        delay = new GameTimer(4.0f, false);
    }

    public bool IsInvisible { get; set; }

    public void UpdateEvent(GameObject go, ModifierHandlerArgs args)
    {
        if (!delay.IsPlaying())
        {
            delay.Start();
        }

        // Integer division: a delay of 6, or 3 with the super value.
        delay.SetDelay(6 / (UseSuperValue ? 2 : 1));

        if (delay.IsDone())
        {
            SetInvisiblity(go, true);
        }
        
    }

    public void ForceInvisibility(GameObject go, ModifierHandlerArgs args)
    {
        // The timer is started and then marked done, so the next UpdateEvent sees it finished and
        // keeps the author invisible.
        delay.Start();
        delay.SetDone();

        SetInvisiblity(go, true);
    }

    public void OnHurtShootEvent(GameObject go, ModifierHandlerArgs args)
    {
        SetInvisiblity(go, false);
        // Resetting stops the timer, so UpdateEvent starts it again and the full delay must pass
        // before the author turns invisible again.
        delay.Reset();
    }

    private void SetInvisiblity(GameObject author, bool invisible)
    {
        if (author == null)
            return;

        // Calls Gladiator.SetInvisibility only when the state actually changes, so the frequent
        // update calls do not repeat it.
        if (this.IsInvisible == invisible)
            return;

        this.IsInvisible = invisible;

        author.GetComponent<Gladiator>().SetInvisibility(invisible);
    }

    public override void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        if (!eventsHandler.ContainsKey(ModifierEventType.ON_UPDATE))
            eventsHandler.Add(ModifierEventType.ON_UPDATE, null);
        eventsHandler[ModifierEventType.ON_UPDATE] += UpdateEvent;

        if (!eventsHandler.ContainsKey(ModifierEventType.ON_SPAWN))
            eventsHandler.Add(ModifierEventType.ON_SPAWN, null);
        eventsHandler[ModifierEventType.ON_SPAWN] += ForceInvisibility;

        // All three combat events share one handler, so any of them breaks invisibility.
        if (!eventsHandler.ContainsKey(ModifierEventType.ON_BULLET))
            eventsHandler.Add(ModifierEventType.ON_BULLET, null);
        eventsHandler[ModifierEventType.ON_BULLET] += OnHurtShootEvent;

        if (!eventsHandler.ContainsKey(ModifierEventType.ON_VICTIM_HURT))
            eventsHandler.Add(ModifierEventType.ON_VICTIM_HURT, null);
        eventsHandler[ModifierEventType.ON_VICTIM_HURT] += OnHurtShootEvent;

        if (!eventsHandler.ContainsKey(ModifierEventType.ON_ATTACKER_HIT))
            eventsHandler.Add(ModifierEventType.ON_ATTACKER_HIT, null);
        eventsHandler[ModifierEventType.ON_ATTACKER_HIT] += OnHurtShootEvent;

    }

    public override void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // These removals expect every key that Attach added to be present.
        eventsHandler[ModifierEventType.ON_UPDATE] -= UpdateEvent;
        eventsHandler[ModifierEventType.ON_SPAWN] -= ForceInvisibility;
        eventsHandler[ModifierEventType.ON_BULLET] -= OnHurtShootEvent;
        eventsHandler[ModifierEventType.ON_VICTIM_HURT] -= OnHurtShootEvent;
        eventsHandler[ModifierEventType.ON_ATTACKER_HIT] -= OnHurtShootEvent;
    }
}
