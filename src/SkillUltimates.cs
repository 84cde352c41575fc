/*
 * Defines four ultimate skills, each a ModifierList in the Temporary group whose duration comes
 * from the given delay. Berserker heals on each kill and lowers regeneration. It also rescales its
 * bullet stats on every update from the author's missing health. Ghost and Tank are fixed stat
 * bundles, and Tank also carries a Skill_Size event. Rogue adds a dash charge and pushes extra
 * time into the jump timer whenever the victim-hurt event fires.
 */
using System;
using System.Runtime.CompilerServices;

[Serializable]
public class SkillUltimate_Berserker : ModifierList, IDTCModifier
{
    public SkillUltimate_Berserker(float delay) 
        : base("Berserker", "", 
               new ModifierEvent[] { 
                    new DTCModifierEvent(ModifierEventType.ON_KILL, (author, modifier, args) => {
                        if (author == null) return;

                        UnityEngine.GameObject target = args.TargetGameObject;
                        Gladiator gl_target = target.GetComponent<Gladiator>();
                        Health author_health = author.GetComponent<Health>();

                        if (gl_target != null && author_health != null) {
                            // Heals maximum * 0.5 / 2, a quarter of the author's maximum health:
                            // with maximum 100 it heals 25. The victim's PlayerData object is
                            // passed as the healer argument.
                            author_health.Heal(gl_target.PlayerData.gameObject, author_health.maximum * 0.5f / 2f);
                        }
                    })
                },
               new ModifierStat[] { 
                    new DTCModifierStat(ModifierStatType.REGENERATION_GAIN, BasicModifierStat_UpdateType.POURC, -0.5f, -0.5f ),
                    new DTCModifierStat(ModifierStatType.REGENERATION_DELAY, BasicModifierStat_UpdateType.POURC, 0.25f, 0.25f)
               }) {
        Group = "Temporary";
        Delay = delay;

        // These start at zero and are created outside the base call so the ON_UPDATE lambda below
        // can capture them and overwrite their values every update.
        var bulletDamage = new DTCModifierStat(ModifierStatType.BULLET_DAMAGE, BasicModifierStat_UpdateType.POURC, 0f, 0f);
        var bulletSize = new DTCModifierStat(ModifierStatType.BULLET_SIZE, BasicModifierStat_UpdateType.POURC, 0f, 0f);
        var bulletDelay = new DTCModifierStat(ModifierStatType.BULLET_DELAY, BasicModifierStat_UpdateType.POURC, 0f, 0f);

        AddStats(bulletDamage);
        AddStats(bulletSize);
        AddStats(bulletDelay);

        AddEvent(new DTCModifierEvent(ModifierEventType.ON_UPDATE, (author, modifier, args) => {
            if (author == null) return;

            Health author_health = author.GetComponent<Health>();
            if (author_health == null) return;

            // pv = (1 - current/maximum + 0.5) * 1.25 / 3. At full health this is 0.5 * 1.25 / 3 ≈
            // 0.208. At half health it is 1.0 * 1.25 / 3 ≈ 0.417. At zero health it is 1.5 * 1.25
            // / 3 = 0.625. Bullet damage and size therefore grow as health falls. A maximum of 0
            // gives a division by zero.
            float pv_percentage = 1f - author_health.current / author_health.maximum + 0.5f;

            pv_percentage *= 1.25f;
            pv_percentage /= 3f;

            bulletDamage.SetValue(pv_percentage * 1f * 1f, pv_percentage * 1f * 1f);
            bulletSize.SetValue(pv_percentage * 1f * 1f, pv_percentage * 1f * 1f);
            // Delay gets the negated value, so bullet delay shrinks by the same amount that damage
            // and size grow.
            bulletDelay.SetValue(-pv_percentage * 1f * 1f, -pv_percentage * 1f * 1f);
        }));
    }

    public bool UseSuperValue { get; set; }
}

[Serializable]
public class SkillUltimate_Ghost : ModifierList, IDTCModifier
{
    public SkillUltimate_Ghost(float delay) 
        : base("Ghost", "", 
               new ModifierEvent[] {  
                    new BasicModifierEvent("NoNotify", "", 1, ModifierEventType.NONE, (author, mod, args) => {})
                },
               new ModifierStat[] { 
                    new DTCModifierStat(ModifierStatType.HITSLOW_RESISTANCE, BasicModifierStat_UpdateType.POURC, -0.5f, -0.5f ),
                    new DTCModifierStat(ModifierStatType.HITSLOW_DELAY, BasicModifierStat_UpdateType.POURC, 0.5f, 0.5f ),
                    new DTCModifierStat(ModifierStatType.BULLET_SIZE, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f),
               }) {
        Group = "Temporary";
        // Ghost lasts a shorter time than the given delay: a delay of 10 becomes 8.
        Delay = delay / 1.25f;
    }

    public bool UseSuperValue { get; set; }
}

[Serializable]
public class SkillUltimate_Rogue : ModifierList, IDTCModifier
{
    public SkillUltimate_Rogue(float delay) 
        : base("Rogue", "", 
               new ModifierEvent[] { 
                    new DTCModifierEvent(ModifierEventType.ON_VICTIM_HURT, (author, modifier, args) => {
                        if (author == null) return;
                        Gladiator gl;
                        if ((gl = author.GetComponent<Gladiator>()) == null) return;

                        Health health = gl.GetComponent<Health>();
                        // The "damage_done" entry must exist and hold a boxed float. Unboxing any
                        // other type, or a missing key, throws.
                        float damageDone = (float)(args.OptionalParameters["damage_done"]);
                        // The damage is measured against the author's own maximum health, not the
                        // victim's.
                        float pourc = damageDone / health.maximum;

                        if (gl.JumpTimer != null)
                        {
                            // Adds pourc * (delay * charges) * 0.75 to the jump timer. For
                            // example, 20 damage against a maximum of 100 gives pourc 0.2. With a
                            // delay of 3 and 2 charges, the cooldown is 6, so 0.9 is added.
                            float cooldown = gl.JumpTimer.GetDelay() * gl.realJumpMaxCharges;
                            gl.JumpTimer.AddTime(pourc * cooldown * 0.75f);
                        }
                    })
                },
               new ModifierStat[] { 
                    new DTCModifierStat(ModifierStatType.DASH_MAXIMUM, BasicModifierStat_UpdateType.ADD, 1f, 1f ),
                    new DTCModifierStat(ModifierStatType.INACCURACY, BasicModifierStat_UpdateType.POURC, 0.5f, 0.5f ),
                    new DTCModifierStat(ModifierStatType.MULTIPLE_BULLET_INACCURACY, BasicModifierStat_UpdateType.POURC, 0.5f, 0.5f ),
                    new DTCModifierStat(ModifierStatType.KNOCKBACK, BasicModifierStat_UpdateType.POURC, 0.5f, 0.5f )
               }) {
        Group = "Temporary";
        Delay = delay;
    }

    public bool UseSuperValue { get; set; }
}

[Serializable]
public class SkillUltimate_Tank : ModifierList, IDTCModifier
{
    public SkillUltimate_Tank(float delay) 
        : base("Tank", "",
               new ModifierEvent[] { 
                    new Skill_Size(0.25f, 0.25f)
                },
               new ModifierStat[] { 
                    new DTCModifierStat(ModifierStatType.DASH_FORCE, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f ),
                    new DTCModifierStat(ModifierStatType.DASH_INVINCIBILITY, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f ),
                    new DTCModifierStat(ModifierStatType.HITSLOW_RESISTANCE, BasicModifierStat_UpdateType.POURC, 0.5f, 0.5f ),
                    new DTCModifierStat(ModifierStatType.HITSLOW_DELAY, BasicModifierStat_UpdateType.POURC, -0.5f, -0.5f ),
                    new DTCModifierStat(ModifierStatType.DASH_DELAY, BasicModifierStat_UpdateType.POURC, 0.25f, 0.25f ),
                    new DTCModifierStat(ModifierStatType.ENDURANCE, BasicModifierStat_UpdateType.POURC, 1.5f, 1.5f )
               }) {
        Group = "Temporary";
        Delay = delay;
    }

    public bool UseSuperValue { get; set; }
}
