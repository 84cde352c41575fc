/*
 * Holds Temporary-group modifiers with timed effects. Several raise the Gladiator's
 * InvincibilityLevel counter in OnStart and lower it in OnEnd, so each start needs a matching end
 * for the count to return. Others scale a stat by a fixed factor, turn off collisions with
 * "Caisse"-layer objects, hold health at zero and then kill, or deal damage over time in chunks
 * paced by a GameTimer. Respawn invincibility removes itself on ON_BULLET, and its countdown is
 * held back while the gladiator stays near the spawn point.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SkillRespawn_Invincible : ModifierEvent
{
    float baseDelay;
    UnityEngine.Vector2 startPosition;

    public SkillRespawn_Invincible(UnityEngine.Vector2 startPosition, float delay)
        : base("", "", 1, delay) {
        this.startPosition = startPosition;
        baseDelay = delay;
        Group = "Temporary";
    }

    public override void OnStart(UnityEngine.GameObject author) {
        if (author != null)
            author.GetComponent<Gladiator>().InvincibilityLevel++;
    }

    public override void OnEnd(UnityEngine.GameObject author) {
        if (author != null)
            author.GetComponent<Gladiator>().InvincibilityLevel--;
    }

    public override void CalledEvent(UnityEngine.GameObject author, ModifierHandlerArgs args) {
        // Any ON_BULLET event ends the invincibility early by taking this modifier out of the
        // author's system.
        args.AuthorModifierSystem.RemoveModifier(this);
    }

    public void UpdateEvent(UnityEngine.GameObject go, ModifierHandlerArgs args) {
        // A zero start position marks the spawn phase as over. A spawn exactly at the origin
        // therefore never gets the extension.
        if (startPosition == UnityEngine.Vector2.zero) return;
        // The Vector3 position is converted to Vector2, so z is ignored. Each update within 1 unit
        // keeps Delay at baseDelay + 10, turning 3 into 13.
        if (UnityEngine.Vector2.Distance(go.transform.position, startPosition) <= 1f)
            Delay = baseDelay + 10;
        else {
            // On leaving, the clock restarts, so the full base delay counts from the moment the
            // gladiator moves away.
            TimeStarted = UnityEngine.Time.realtimeSinceStartup;
            Delay = baseDelay;
            startPosition = UnityEngine.Vector2.zero;
        }
    }

    public override void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler) {
        if (eventsHandler.ContainsKey(Type) == false) eventsHandler.Add(Type, null);
        eventsHandler[Type] += CalledEvent;

        if (eventsHandler.ContainsKey(ModifierEventType.ON_UPDATE) == false) eventsHandler.Add(ModifierEventType.ON_UPDATE, null);
        eventsHandler[ModifierEventType.ON_UPDATE] += UpdateEvent;
    }

    public override void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler) {
        // Both keys exist whenever Attach has run, since Attach adds them.
        eventsHandler[Type] -= CalledEvent;
        eventsHandler[ModifierEventType.ON_UPDATE] -= UpdateEvent;
    }

    public override ModifierEventType Type {
        get {
            return ModifierEventType.ON_BULLET;
        }
    }
}

[Serializable]
public class SkillStat_Temporary : ModifierStat
{
    float power;

    public SkillStat_Temporary(string name, ModifierStatType type, float power, float delay)
        : base(name, "", type, 1, delay) {
        // A positive power p gives 1 + p, so 0.5 becomes 1.5. A negative one gives 1 / (1 + |p|),
        // so -0.5 becomes about 0.667. Equal-sized boosts and cuts cancel, and 0 gives 1.
        this.power = (power >= 0 ? 1f + power : 1f / (1f + (power * - 1f)));
        Group = "Temporary";
    }

    public override void UpdateValue(ref float value, object author, ModifierHandlerArgs args) {
        // Level is not consulted; the value is scaled by the same factor every time.
        value *= power;
    }

    public override void OnStart(UnityEngine.GameObject author) {
    }
    public override void OnEnd(UnityEngine.GameObject author) {
    }
}

[Serializable]
public class SkillTemp_Dash : ModifierStartEnd
{
    /// <summary>
    /// This flag lets RemoveProtection lower InvincibilityLevel at most once per OnStart, even if
    /// it is called again.
    /// </summary>
    public bool isProtected = false;

    public SkillTemp_Dash(string name, string description, float delay)
        : base(name, description, 1, delay) {
        Group = "Temporary";
    }

    public override void OnStart(UnityEngine.GameObject author) {
        author.GetComponent<Gladiator>().RpcIgnoreGladiatorCollision(true);
        isProtected = true;
        author.GetComponent<Gladiator>().InvincibilityLevel += 1;
    }
    public override void OnEnd(UnityEngine.GameObject author) {
        author.GetComponent<Gladiator>().RpcIgnoreGladiatorCollision(false);

        RemoveProtection(author);
    }

    public void RemoveProtection(UnityEngine.GameObject author) {
        if (author != null && isProtected) {
            isProtected = false;
            author.GetComponent<Gladiator>().InvincibilityLevel -= 1;
        }
    }
}

[Serializable]
public class SkillTemp_Invincible : ModifierStartEnd
{
    public SkillTemp_Invincible(string name, string description, float delay)
        : base(name, description, 1, delay) {
        Group = "Temporary";
    }

    public override void OnStart(UnityEngine.GameObject author) {
        author.GetComponent<Gladiator>().InvincibilityLevel += 1;
    }
    public override void OnEnd(UnityEngine.GameObject author) {
        if (author == null || author.GetComponent<Gladiator>() == null) return;
        author.GetComponent<Gladiator>().InvincibilityLevel -= 1;
    }
}

[Serializable]
public class SkillTemp_InvincibleAndDead : SkillTemp_Invincible
{
    public SkillTemp_InvincibleAndDead(string name, string description, float delay)
        : base(name, description, delay) {
    }

    /// <summary>
    /// On ON_UPDATE, health is forced to 0 every update while invincibility holds.
    /// </summary>
    public override ModifierEventType Type {
        get { return ModifierEventType.ON_UPDATE; }
    }

    public override void CalledEvent(UnityEngine.GameObject author, ModifierHandlerArgs args) {
        if (author == null || author.GetComponent<Health>() == null) return;
        author.GetComponent<Health>().current = 0;
    }

    /// <summary>
    /// Lowers invincibility first, then kills unless health already reports dead. ForceKillAndDead
    /// receives null.
    /// </summary>
    public override void OnEnd(UnityEngine.GameObject author) {
        if (author == null || author.GetComponent<Gladiator>() == null) return;
        base.OnEnd(author);

        Health health = author.GetComponent<Health>();
        if (!health.IsDead)
            health.ForceKillAndDead(null);
    }
}

[Serializable]
public class SkillTemp_Wallhack : ModifierEvent
{
    public List<UnityEngine.GameObject> fakewalls;

    public SkillTemp_Wallhack(float delay)
        : base("", "", 1, delay) {
        Group = "Temporary";
    }

    public override void OnStart(UnityEngine.GameObject author) {
        if (author == null) return;

        Gladiator gl;
        if ((gl = author.GetComponent<Gladiator>()) == null) return;

        // Expects a child named "MovementCollision" carrying a Collider2D.
        UnityEngine.Collider2D gl_collider = gl.transform.FindChild("MovementCollision").GetComponent<UnityEngine.Collider2D>();

        // Recreated on each start. OnEnd restores collisions only for the objects recorded here
        // and skips any that were destroyed since.
        fakewalls = new List<UnityEngine.GameObject>();

        // FindObjectsOfType returns only active objects, so a Caisse object inactive at start
        // keeps colliding. Every Caisse object must carry a Collider2D.
        foreach (UnityEngine.GameObject go in UnityEngine.Object.FindObjectsOfType<UnityEngine.GameObject>()) {
            if (go.layer == UnityEngine.LayerMask.NameToLayer("Caisse")) {
                fakewalls.Add(go);
                UnityEngine.Physics2D.IgnoreCollision(gl_collider, go.GetComponent<UnityEngine.Collider2D>(), true);
            }
        }
    }

    public override void OnEnd(UnityEngine.GameObject author) {
        if (author == null) return;

        Gladiator gl;
        if ((gl = author.GetComponent<Gladiator>()) == null) return;

        UnityEngine.Collider2D gl_collider = gl.transform.FindChild("MovementCollision").GetComponent<UnityEngine.Collider2D>();

        foreach (UnityEngine.GameObject go in fakewalls)
            if (go != null)
                UnityEngine.Physics2D.IgnoreCollision(gl_collider, go.GetComponent<UnityEngine.Collider2D>(), false);
    }

    public override void CalledEvent(UnityEngine.GameObject author, ModifierHandlerArgs args) {

    }

    public override ModifierEventType Type {
        get {
            return ModifierEventType.ON_UPDATE;
        }
    }
}

[Serializable]
public class Skill_DoT : ModifierEvent
{
    PlayerData attacker;
    float damagePerFrequence;
    GameTimer timer;
    public Skill_DoT(string name, PlayerData attacker, float damagePerFrequence, float frequence, float delay)
        : base(name, "", 1, delay) {
        Group = "Temporary";

        this.damagePerFrequence = damagePerFrequence;
        this.attacker = attacker;
        timer = new GameTimer(frequence, false);
    }

    /// <summary>
    /// Uses ON_UPDATE so that CalledEvent can poll the timer every update.
    /// </summary>
    public override ModifierEventType Type { get { return ModifierEventType.ON_UPDATE; } }

    public override void CalledEvent(UnityEngine.GameObject author, ModifierHandlerArgs args) {
        if (timer.IsDone()) {
            // The elapsed time is the delay times ResetSynchro's result. With a delay of 0.5 and a
            // result of 2, 1.0 second is charged, which gives 2 * damagePerFrequence.
            int synchro = timer.ResetSynchro();
            if (author != null) Damage(author, timer.GetDelay() * synchro);
        }
    }

    public override void OnStart(UnityEngine.GameObject author) {
        timer.Start();
    }

    public override void OnEnd(UnityEngine.GameObject author) {
        // Any leftover time on the timer is charged in proportion: GetTime() / GetDelay() of
        // damagePerFrequence.
        if (timer.GetTime() > 0 && author != null) Damage(author, timer.GetTime());
    }

    void Damage(UnityEngine.GameObject target, float timePassed) {
        // A null attacker deals nothing, even though the timer keeps running.
        if (attacker == null || target == null) return;

        if (timePassed > 0) {
            Gladiator gl = target.GetComponent<Gladiator>();
            if (gl != null)
                gl.OnHurt(attacker, null, damagePerFrequence * (timePassed / timer.GetDelay()), false);

            // A target carrying both Gladiator and Destructible is hurt through both.
            Destructible d = target.GetComponent<Destructible>();
            if (d != null)
                d.Hurt(attacker, null, damagePerFrequence * (timePassed / timer.GetDelay()));
        }
    }
}
