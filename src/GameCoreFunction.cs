/*
 * Static combat helpers: one builds an explosion whose values scale linearly with a level, and the
 * other applies damage to a gladiator or destructible and may set it burning. Damage goes through
 * the target's own hurt method, and the amount that method returns decides whether burning starts.
 */
using UnityEngine;

public class GameCoreFunction {

    public GameCoreFunction() {
    }

    public static Explosion BuildExplosion(float explosionLevel, LayerMask passLayerMask, LayerMask collisionLayerMask) {
        // With explosionLevel 1.5, the arguments become 3, 6 and 1.5.
        return new Explosion(1.0f * explosionLevel * 2.0f, 1.0f * explosionLevel * 2.0f * 2.0f, 1.0f * explosionLevel, passLayerMask, collisionLayerMask);
    }

    public static void Damage(GameObject target, float damage, PlayerData author,GameObject used, bool canBurn, bool forceOnTeammate) {
        if (author == null) {
            return;
        }
        // A totem is never damaged by the player whose id matches its author id.
        if (target.GetComponent<Totem>() != null && target.GetComponent<Totem>().idAuthor == author.playerId) {
            return;
        }
        Gladiator gladiator = target.GetComponent<Gladiator>();
        Destructible destructible = target.GetComponent<Destructible>();
        if (gladiator != null || destructible != null) {
            float tempDamage = 0f;
            ModifierSystem modifierSystem = null;
            // If both components are present, only the gladiator is hurt.
            if (gladiator != null) {
                tempDamage = gladiator.OnHurt(author, used, damage, forceOnTeammate);
                modifierSystem = gladiator.SkillSystem;
            } else if (destructible != null) {
                tempDamage = destructible.Hurt(author, used, damage);
                modifierSystem = destructible.ModifierSystem;
            }
            if (canBurn) {
                // Burning starts only when the hurt call reports positive damage.
                if (tempDamage > 0f && modifierSystem != null) {
                    IModifier burningModifier = modifierSystem.GetModifierByName("Burn");
                    float burnDuration = 4f;

                    // An existing Burn is not stacked or renewed; only the effect call is sent,
                    // flagged true.
                    if (burningModifier == null) {
                        float tempDamageForBurn = destructible != null ? tempDamage * 1.75f : tempDamage;
                        // The total is spread over burnDuration seconds at one tick per second; a 20
                        // damage hit on a destructible burns for 8.75 per tick over 4 seconds.
                        modifierSystem.AddModifier(new Skill_DoT("Burn", author, (tempDamageForBurn) / burnDuration, 1f, burnDuration));
                        PlayerData.LOCAL_PLAYERDATA.PlayerNetwork.RpcBurningEffect(target, false);
                    } else {
                        PlayerData.LOCAL_PLAYERDATA.PlayerNetwork.RpcBurningEffect(target, true);
                    }
                }
            }
        }
    }
}
