/*
 * Builds weapons as stat sets plus hooks. Each stat getter starts from a base number, and most
 * pass it through the owner's ModifierSystem; subclasses then scale the result. Four delegate
 * hooks let a weapon holder act before a shot, after it, and on each bullet. The base constructor
 * installs an UpdateBullet that applies damage and size modifiers, raises ON_BULLET and sets the
 * bullet's next burn value. Subclasses append to it with += so their changes run afterwards, and
 * they replace BeforeShoot or AfterShoot outright. The extension class creates a weapon from a
 * WeaponEnum, attaches it to a gladiator slot and supplies display text and game data.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public abstract class WeaponBase : IWeaponData<WeaponEnum>
{
    /// <summary>
    /// Owner's modifier system, read by most stat getters. GiveWeaponTo passes null here when there
    /// is no author. The Flame, HMG and Rocket ShootDelay getters fall back to a fixed delay in
    /// that case.
    /// </summary>
    protected ModifierSystem skillSystem;
    public abstract WeaponEnum WeaponType { get; }

    /// <summary>
    /// Every subclass constructor runs this first, so the base hooks exist before a subclass
    /// appends to or replaces them.
    /// </summary>
    public WeaponBase(IBulletComponent bulletPrefab, ModifierSystem skillSystem)
    {
        this.skillSystem = skillSystem;
        this.BulletPrefab = bulletPrefab;
        // Base per-bullet hook. Subclass handlers added with += are chained after it, so anything
        // they set on the bullet overrides what is set here.
        UpdateBullet = (author, weaponHolder, bullet) =>
        {
            bullet.Author = author.GetComponent<Gladiator>().PlayerData.gameObject;
            Gladiator gladiator = author.GetComponent<Gladiator>();
            if (gladiator)
            {
                // Damage is read from the bullet, passed through the BULLET_DAMAGE modifier and
                // written back, so the prefab's value is the starting point.
                float damage = bullet.DamagePower;
                damage = gladiator.SkillSystem.UpdateValue(ModifierStatType.BULLET_DAMAGE, damage);
                bullet.DamagePower = damage;
            }
            // X and Y scale each pass through BULLET_SIZE separately, and Z is kept as is.
            float newScaleX = gladiator.SkillSystem.UpdateValue(ModifierStatType.BULLET_SIZE, bullet.transform.localScale.x);
            float newScaleY = gladiator.SkillSystem.UpdateValue(ModifierStatType.BULLET_SIZE, bullet.transform.localScale.y);
            bullet.transform.localScale = new Vector3(newScaleX, newScaleY, bullet.transform.localScale.z);
            // The trail multiplier comes from the weapon's own BulletSize rather than the bullet's
            // scale. That is 1 by default, 1.25 for shotgun and tactical, and 1.5 for rocket,
            // sniper and golden gun, before the modifier is applied.
            bullet.GetComponent<Bullet>().TrailSizeMult = gladiator.SkillSystem.UpdateValue(ModifierStatType.BULLET_SIZE, BulletSize);
            // ON_BULLET fires after damage and size are set, so handlers see the adjusted bullet.
            // They also get the holder under the "weapon" key.
            ModifierHandlerArgs args = new ModifierHandlerArgs();
            args.TargetGameObject = bullet.gameObject;
            args.OptionalParameters["weapon"] = weaponHolder;
            gladiator.SkillSystem.Call(ModifierEventType.ON_BULLET, args);
            // Resets to the default animation. The Flame, GoldenGun, Rocket, Sniper and Tactical
            // hooks set their own id after this line.
            bullet.GetComponent<Bullet>().AnimationID = 0;
            // The burn value is projected two shots ahead. With unmodified base stats, 0.25 per
            // second times a 0.125 delay times 2 gives CurrentBurnPourc + 0.0625. Both getters are
            // virtual, so subclass overrides apply here.
            bullet.GetComponent<Bullet>().NextBurn = weaponHolder.CurrentBurnPourc + (this.BurnAddPerSecond * this.ShootDelay) * 2;
        };
        // These empty defaults mean the hooks are never null delegates. Invoking them is then
        // always possible, and += in subclasses has something to chain onto.
        LateUpdateBullet = (author, weaponHolder, bullet) =>
        {

        };
        BeforeShoot = (author, weaponHolder) =>
        {

        };
        AfterShoot = (author, weaponHolder) =>
        {

        };
    }
    /// <summary>
    /// Spread used when several bullets leave in one shot. It starts at 8.62 before modifiers, and
    /// subclasses halve, double or triple it.
    /// </summary>
    virtual public float MultipleShotInaccuracy
    {
        get
        {
            return skillSystem.UpdateValue(ModifierStatType.MULTIPLE_BULLET_INACCURACY, 8.62f);
        }
    }
    /// <summary>
    /// Base damage per second. Subclasses scale this rather than a per-bullet value.
    /// </summary>
    virtual public float DamagePerSecond { get { return 100; } }
    virtual public float ShootDelay { get { return skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 0.125f); } }
    virtual public float Inaccuracy { get { return skillSystem.UpdateValue(ModifierStatType.INACCURACY, 4.76f); } }
    virtual public float BulletSize { get { return 1f; } }
    virtual public float BurnAddPerSecond { get { return skillSystem.UpdateValue(ModifierStatType.BULLET_BURN, 0.25f); } }
    virtual public float BurnCooldownDelay { get { return 1f; } }
    virtual public float BurnRemovePerSecond { get { return skillSystem.UpdateValue(ModifierStatType.BURN_REMOVE, 0.5f); } }
    virtual public float BurningPenaltyMult { get { return 1f; } }
    virtual public float DistanceRatio { get { return 1f; } }
    virtual public float SpeedRatio { get { return 1f; } }
    virtual public float KnockbackPower { get { return skillSystem.UpdateValue(ModifierStatType.KNOCKBACK, 1f); } }
    /// <summary>
    /// Only GoldenGun and Sniper return false.
    /// </summary>
    virtual public bool DeuxMains { get { return true; } }


    public IBulletComponent BulletPrefab { get; set; }
    /// <summary>
    /// The setter is protected, so only weapon constructors can reassign the hook; outside code can
    /// only invoke it.
    /// </summary>
    public Action<GameObject, WeaponHolder, IBulletComponent> UpdateBullet
    {
        get;
        protected set;
    }
    public Action<GameObject, WeaponHolder, IBulletComponent> LateUpdateBullet
    {
        get;
        protected set;
    }
    public Action<GameObject, WeaponHolder> AfterShoot
    {
        get;
        protected set;
    }
    public Action<GameObject, WeaponHolder> BeforeShoot
    {
        get;
        protected set;
    }
    /// <summary>
    /// Looked up again on every access through GetWeaponGameData, which scans the whole list.
    /// </summary>
    public WeaponGameData GameData
    {
        get { return this.WeaponType.GetWeaponGameData(); }
    }
}
public static class WeaponEnum_Extension
{
    /// <summary>
    /// Creates the weapon for the enum value, all sharing the same bullet prefab, and attaches it
    /// to the author's secondary or primary slot.
    /// </summary>
    public static IWeaponData<WeaponEnum> GiveWeaponTo(this WeaponEnum weaponEnum, Gladiator author, bool secondary)
    {
        WeaponBase weapon = null;
        switch (weaponEnum)
        {
            case WeaponEnum.RIFLE:
                // The author's skill system becomes the weapon's modifier source. With a null
                // author the weapon gets null.
                weapon = new Weapon_Rifle(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.REVOLVER:
                weapon = new Weapon_Revolver(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.SMG:
                weapon = new Weapon_SubMachineGun(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.SHOTGUN:
                weapon = new Weapon_CanonScie(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.TACTICAL:
                weapon = new Weapon_Tactical(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.SNIPER:
                weapon = new Weapon_Sniper(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.ROCKET:
                weapon = new Weapon_Rocket(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.FLAME:
                weapon = new Weapon_Flame(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.HMG:
                weapon = new Weapon_HMG(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;
            case WeaponEnum.GOLDENGUN:
                weapon = new Weapon_GoldenGun(GameData.SINGLETON.bulletPrefab, author == null ? null : author.SkillSystem);
                break;

            // An unmatched value leaves weapon null. That null is still passed to SetWeaponData
            // when there is an author, and it is returned.
            default:
                break;
        }
        // Without an author the weapon is only returned, not attached to anything.
        if (author != null)
        {
            if (secondary)
            {
                author.WeaponSecondary.SetWeaponData(weapon);
            }
            else
            {
                author.WeaponPrimary.SetWeaponData(weapon);
            }
        }
        return weapon;
    }

    /// <summary>
    /// Display names exist only for the six lobby weapons; every other value returns an empty
    /// string.
    /// </summary>
    public static string GetName(this WeaponEnum weaponEnum)
    {
        switch (weaponEnum)
        {
            case WeaponEnum.RIFLE:
                return "Assault rifle";
            case WeaponEnum.REVOLVER:
                return "Revolver";
            case WeaponEnum.SMG:
                return "SMG";
            case WeaponEnum.SHOTGUN:
                return "Shotgun";
            case WeaponEnum.TACTICAL:
                return "Tactical";
            case WeaponEnum.SNIPER:
                return "Sniper";

            default:
                break;
        }
        return string.Empty;
    }
    /// <summary>
    /// Builds rich-text stat lines for the lobby weapons, using color tags from the hex strings
    /// below.
    /// </summary>
    public static string GetDescription(this WeaponEnum weaponEnum)
    {
        string damageText = string.Empty;
        string rofText = string.Empty;
        string accText = string.Empty;
        string heatText = string.Empty;
        string specialDescription = string.Empty;

        //Colors
        string lRed = "#F55";
        string red = "#B00";
        string lGreen = "#AFA";
        string green = "#5F5";
        string vGreen = "#0F0";

        // Values with no case leave every field empty, so the result still has all four labels
        // with blank values and no description.
        switch (weaponEnum)
        {
            case WeaponEnum.RIFLE:
                damageText = $"<color=''>100%</color>";
                rofText = $"<color=''>8/seconds</color>";
                accText = $"<color=''>Normal</color>";
                heatText = $"<color='{lGreen}'>Slightly high</color>";
                specialDescription = $"Basic weapon for any situation. Cools easier.";
                break;
            case WeaponEnum.SMG:
                damageText = $"<color='{green}'>150%</color>";
                rofText = $"<color=''>11/seconds</color>";
                accText = $"<color='{red}'>EXTREMELY low</color>";
                heatText = $"<color='{vGreen}'>Very high</color>";
                specialDescription = $"High rate and heat resistant.\nLow accuracy.";
                break;
            case WeaponEnum.REVOLVER:
                damageText = $"<color='{green}'>160%</color>";
                rofText = $"<color=''>4/seconds</color>";
                accText = $"<color='{vGreen}'>Very high</color>";
                heatText = $"<color='{red}'>EXTREMELY low</color>";
                specialDescription = $"Good accuracy and great firepower.\nOverheating.";
                break;
            case WeaponEnum.SHOTGUN:
                damageText = $"<color='{green}'>50% x3</color>";
                rofText = $"<color=''>2/seconds</color>";
                accText = $"<color='{lRed}'>Low</color>";
                heatText = $"<color=''>Normal</color>";
                specialDescription = $"Shoots several bullets in a short range.\nLow effect at high range.";
                break;
            case WeaponEnum.TACTICAL:
                damageText = $"<color=''>100%</color>";
                rofText = $"<color=''>3/seconds</color>";
                accText = $"<color='{green}'>Normal (Bouncing)</color>";
                heatText = $"<color='{lRed}'>Low</color>";
                specialDescription = $"Loaded with bouncing bullets.\nBut which melts quickly.";
                break;
            case WeaponEnum.SNIPER:
                damageText = $"<color='{lRed}'>65%</color>";
                rofText = $"<color=''>1/seconds</color>";
                accText = $"<color='{vGreen}'>Very high</color>";
                heatText = $"<color='{lRed}'>Low</color>";
                specialDescription = $"Can hit distant targets at high velocity.\nLowest RoF and bad with multi-shots.";
                break;

            default:
                break;
        }

        // The tabs align the values in a column after labels of different lengths. The blank line
        // separates the stats from the description.
        string finalString = $"<b>Damage:</b>\t\t\t{damageText}" +
            $"\n<b>Fire Rate:</b>\t\t{rofText}" +
            $"\n<b>Accuracy:</b>\t\t{accText}" +
            $"\n<b>Heat Resist:</b>\t\t{heatText}" +
            $"\n\n{specialDescription}";

        return finalString;
    }
    public static WeaponGameData GetWeaponGameData(this WeaponEnum weaponEnum)
    {
        // Returns the first entry whose weaponType matches, or the element type's default when
        // none does.
        return GameData.SINGLETON.weaponGameDatas.Where(wgd => wgd.weaponType == weaponEnum).FirstOrDefault();
    }

    /// <summary>
    /// 6 is SNIPER's value in WeaponEnum, the last enum member covered by GetName and
    /// GetDescription.
    /// </summary>
    public static int MaxWeaponEquipedId()
    {
        return 6;
    }
}
/// <summary>
/// Flame weapon: bullets can burn, do not rotate their sprite and have no trail. Heat is never
/// removed, and range, speed and knockback are cut.
/// </summary>
[Serializable]
public class Weapon_Flame : WeaponBase
{
    public Weapon_Flame(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        UpdateBullet += (author, weaponHolder, bullet) =>
        {
            // These assignments run after the base hook, so they replace its AnimationID of 0 with
            // 3.
            bullet.GetComponent<Bullet>().canBurn = true;
            bullet.GetComponent<Bullet>().AnimationID = 3;
            bullet.GetComponent<Bullet>().IsSpriteRotating = false;
            bullet.GetComponent<Bullet>().NoTrail = true;

        };
    }
    /// <summary>
    /// Falls back to 0.1 when there is no skill system, so a weapon made without an author can
    /// still be read.
    /// </summary>
    public override float ShootDelay { get { return (skillSystem == null) ? 0.1f : skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 0.1f); } }
    public override float BurnRemovePerSecond { get { return 0f; } }
    /// <summary>
    /// The base burn gain, after modifiers, is divided by PowerUp.MAX_DELAY_WEAPON.
    /// </summary>
    public override float BurnAddPerSecond { get { return base.BurnAddPerSecond / PowerUp.MAX_DELAY_WEAPON; } }
    public override float DamagePerSecond { get { return base.DamagePerSecond * 1.5f; } }
    public override float DistanceRatio { get { return base.DistanceRatio / 3f; } }
    public override float KnockbackPower { get { return base.KnockbackPower / 5f; } }
    public override float SpeedRatio { get { return base.SpeedRatio / 5f; } }

    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.FLAME; }
    }
}
/// <summary>
/// Golden gun: one slow shot that sets the holder's burn to 1 after firing, with no heat removal.
/// </summary>
[Serializable]
public class Weapon_GoldenGun : WeaponBase
{
    public Weapon_GoldenGun(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        UpdateBullet += (author, weaponHolder, bullet) =>
        {
            bullet.GetComponent<Bullet>().AnimationID = 5;
        };
        AfterShoot = (author, weaponHolder) =>
        {
            // AfterShoot is replaced rather than chained, so the base's empty handler no longer
            // runs.
            weaponHolder.CurrentBurnPourc = 1;
        };
    }
    public override float BurnRemovePerSecond { get { return 0f; } }
    public override float ShootDelay { get { return 1f; } }
    /// <summary>
    /// This override also feeds the base hook's NextBurn, giving CurrentBurnPourc + 1 × 1 × 2 when
    /// the bullet is updated.
    /// </summary>
    public override float BurnAddPerSecond { get { return 1f; } }
    /// <summary>
    /// Uses base.BurnAddPerSecond, the modified 0.25, not the override of 1. Unmodified, that is
    /// 100 × (1 / 0.25) = 400.
    /// </summary>
    public override float DamagePerSecond { get { return base.DamagePerSecond * (1 / base.BurnAddPerSecond); } }
    public override float SpeedRatio { get { return base.SpeedRatio / 2f; } }
    public override float Inaccuracy { get { return base.Inaccuracy / 2f; } }
    public override float MultipleShotInaccuracy { get { return base.MultipleShotInaccuracy * 2f; } }
    public override float BulletSize { get { return base.BulletSize * 1.5f; } }
    /// <summary>
    /// Unmodified, this is 1 / (1 / 0.25) = 0.25, a quarter of the base knockback.
    /// </summary>
    public override float KnockbackPower { get { return base.KnockbackPower / (1 / base.BurnAddPerSecond); } }
    public override bool DeuxMains { get { return false; } }

    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.GOLDENGUN; }
    }
}
/// <summary>
/// Heavy machine gun: one extra bullet per shot and one extra bounce level per bullet. There is no
/// heat removal, and the fire delay is 0.1.
/// </summary>
[Serializable]
public class Weapon_HMG : WeaponBase
{
    public Weapon_HMG(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        UpdateBullet += (author, weaponHolder, bullet) =>
        {
            bullet.GetComponent<Bullet>().BouncinessLevel += 1;
        };
        // The extra bullet is added only for the duration of a shot. AfterShoot takes it back, so
        // the two must be called in pairs to leave the holder's count unchanged between shots.
        BeforeShoot = (author, weaponHolder) =>
        {
            weaponHolder.BonusBulletCount += 1;
        };
        AfterShoot = (author, weaponHolder) =>
        {
            weaponHolder.BonusBulletCount -= 1;
        };
    }

    public override float ShootDelay { get { return (skillSystem == null) ? 0.1f : skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 0.1f); } }
    public override float BurnRemovePerSecond { get { return 0f; } }
    public override float BurnAddPerSecond { get { return base.BurnAddPerSecond / PowerUp.MAX_DELAY_WEAPON; } }
    public override float DamagePerSecond { get { return base.DamagePerSecond * 1.5f; } }
    public override float MultipleShotInaccuracy { get { return base.MultipleShotInaccuracy * 2f; } }
    public override float KnockbackPower { get { return base.KnockbackPower * 2f; } }

    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.HMG; }
    }
}
/// <summary>
/// Rocket: bullets gain one explosion level and use animation 2. Firing is slow and there is no
/// heat removal.
/// </summary>
[Serializable]
public class Weapon_Rocket : WeaponBase
{

    public Weapon_Rocket(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        UpdateBullet += (author, weaponHolder, bullet) =>
        {
            bullet.GetComponent<Bullet>().ExplosionLevel += 1;
            bullet.GetComponent<Bullet>().AnimationID = 2;
        };
    }
    /// <summary>
    /// Falls back to a 1 second delay when no skill system is set.
    /// </summary>
    public override float ShootDelay { get { return (skillSystem == null) ? 1f : skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 1f); } }
    public override float BurnRemovePerSecond { get { return 0f; } }
    /// <summary>
    /// Evaluated left to right, as (base / MAX_DELAY_WEAPON) × 2.
    /// </summary>
    public override float BurnAddPerSecond { get { return base.BurnAddPerSecond / PowerUp.MAX_DELAY_WEAPON * 2; } }
    /// <summary>
    /// Unmodified, this is 100 / 1.5 ≈ 66.7.
    /// </summary>
    public override float DamagePerSecond { get { return base.DamagePerSecond / 1.5f; } }
    public override float BulletSize { get { return base.BulletSize * 1.5f; } }
    public override float Inaccuracy { get { return base.Inaccuracy / 2f; } }
    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.ROCKET; }
    }
}
/// <summary>
/// The shotgun weapon: each shot adds two bonus bullets through paired BeforeShoot and AfterShoot
/// hooks, with a wider spread.
/// </summary>
[Serializable]
public class Weapon_CanonScie : WeaponBase
{
    public Weapon_CanonScie(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        BeforeShoot = (author, weaponHolder) =>
        {
            weaponHolder.BonusBulletCount += 2;
        };
        AfterShoot = (author, weaponHolder) =>
        {
            weaponHolder.BonusBulletCount -= 2;
        };
    }

    public override float ShootDelay { get { return skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 0.5f); } }
    public override float Inaccuracy { get { return base.Inaccuracy * 1.5f; } }
    /// <summary>
    /// Unmodified, this is 100 / 2.1 ≈ 47.6 per second, spread across the extra bullets.
    /// </summary>
    public override float DamagePerSecond { get { return base.DamagePerSecond / 2.1f; } }
    public override float BulletSize { get { return base.BulletSize * 1.25f; } }
    /// <summary>
    /// A halved multi-shot spread keeps the shotgun's extra bullets closer together than the base
    /// spread would.
    /// </summary>
    public override float MultipleShotInaccuracy { get { return base.MultipleShotInaccuracy / 2f; } }
    public override float BurnAddPerSecond { get { return base.BurnAddPerSecond * 1.15f; } }

    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.SHOTGUN; }
    }
}
/// <summary>
/// Sniper: a slow, accurate shot with doubled distance and speed. Burn cooldown is 1.75 times
/// longer and the multi-shot spread is tripled.
/// </summary>
[Serializable]
public class Weapon_Sniper : WeaponBase
{
    public Weapon_Sniper(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        UpdateBullet += (author, weaponHolder, bullet) =>
       {
           bullet.GetComponent<Bullet>().AnimationID = 1;
       };
    }

    /// <summary>
    /// The 1 second delay goes straight to skillSystem with no null check.
    /// </summary>
    public override float ShootDelay { get { return skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 1f); } }
    public override float Inaccuracy { get { return base.Inaccuracy / 2f; } }
    public override float DistanceRatio { get { return base.DistanceRatio * 2f; } }
    public override float SpeedRatio { get { return base.SpeedRatio * 2f; } }
    /// <summary>
    /// Unmodified, this is 1 × 1.75 = 1.75.
    /// </summary>
    public override float BurnCooldownDelay { get { return base.BurnCooldownDelay * 1.75f; } }
    public override float DamagePerSecond { get { return base.DamagePerSecond / 1.5f; } }
    public override float BulletSize { get { return base.BulletSize * 1.5f; } }
    public override float MultipleShotInaccuracy { get { return base.MultipleShotInaccuracy * 3f; } }
    public override bool DeuxMains { get { return false; } }
    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.SNIPER; }
    }
}
/// <summary>
/// Tactical: bullets gain two bounce levels. Range is shorter, bullets are faster and larger, and
/// burn gain is 1.5 times the base.
/// </summary>
[Serializable]
public class Weapon_Tactical : WeaponBase
{
    public Weapon_Tactical(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem)
    {
        UpdateBullet += (author, weaponHolder, bullet) =>
        {
            bullet.GetComponent<Bullet>().BouncinessLevel += 2;
            bullet.GetComponent<Bullet>().AnimationID = 1;
        };

    }
    /// <summary>
    /// A 0.33 second base delay before modifiers.
    /// </summary>
    public override float ShootDelay { get { return skillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 0.33f); } }
    /// <summary>
    /// Unmodified, this is 1 / 1.75 ≈ 0.57 of the base distance.
    /// </summary>
    public override float DistanceRatio { get { return base.DistanceRatio / 1.75f; } }
    public override float BulletSize { get { return base.BulletSize * 1.25f; } }
    public override float SpeedRatio { get { return base.SpeedRatio * 1.5f; } }
    public override float BurnAddPerSecond { get { return base.BurnAddPerSecond * 1.5f; } }

    public override WeaponEnum WeaponType
    {
        get { return WeaponEnum.TACTICAL; }
    }
}
