/*
 * Runs one networked player character, with the server owning game logic and clients mirroring it
 * through SyncVar fields. Awake gathers components, and Start scales health, speed and dash timing
 * from GameState ratios, then links the PlayerData whose playerId matches IdPlayer to apply its
 * skills, weapon and avatar. Each server Update advances regeneration, dash recharge, power-ups
 * and held fire, then copies the results into the SyncVars; clients read them back to rebuild the
 * secondary weapon and local stat modifiers. Both sides then run bush invisibility, radar notices,
 * sounds and ghost transparency. Damage arrives through OnHurt, and Dead scores the hitters and
 * destroys the object so OnDestroy leaves a corpse.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

/// <summary>
/// Sends this behaviour's network traffic on channel 0.
/// </summary>
[NetworkSettings(channel = 0)]
public class Gladiator : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake; RpcInvisibility compares against it to hold back the smoke effect during the
    /// first second of life.
    /// </summary>
    float initializationTime;

    [Header("Graphics")]
    public GladiatorSpriteManager spriteManager;
    /// <summary>
    /// Base point for bullet spawns; GetShootOutPosition pushes it along the shot direction.
    /// </summary>
    public Transform shootOut;
    /// <summary>
    /// Multiplied by bullet size to get how far ahead of shootOut a bullet appears.
    /// </summary>
    public float shootOutDecal;
    /// <summary>
    /// Divisor that turns measured speed into vectorSpeedRatio: moving 8 units per second with the
    /// default 4 gives a ratio of 2.
    /// </summary>
    public float baseMovementAnimationSpeed = 4;

    [Header("Dash & Regen")]
    public float jumpForce = 1200;
    /// <summary>
    /// Seeds JumpCharges in Awake and is the base for the DASH_MAXIMUM stat; Start sets it to 0
    /// when dashing is turned off.
    /// </summary>
    public int baseJumpMaxCharges = 2;
    /// <summary>
    /// Recomputed each server frame from modifiers; IncrementCharges caps JumpCharges at this
    /// value.
    /// </summary>
    public int realJumpMaxCharges;
    /// <summary>
    /// Seconds the dash force lasts, also the window of IsCurrentlyDashing and the base of dash
    /// invincibility.
    /// </summary>
    public float jumpDuration = 0.45f;
    /// <summary>
    /// Seconds per dash recharge before modifiers; Start divides it by the menu dash ratio over 20.
    /// </summary>
    public float jumpDelay = 2;
    /// <summary>
    /// Share of jumpDuration spent invincible: 0.45 times 0.5 gives 0.225 s before
    /// DASH_INVINCIBILITY modifiers.
    /// </summary>
    public float jumpInvincibilityRatio = 0.5f;
    /// <summary>
    /// Share of the invincibility time added as reload to both weapons after a dash: 0.225 times
    /// 0.5 gives 0.1125 s.
    /// </summary>
    public float jumpFirePenaltyRatio = 0.5f;
    /// <summary>
    /// Seconds without damage before regeneration starts; OnHurt resets RegenTimer on each damaging
    /// hit.
    /// </summary>
    public float regenDelay = 10;
    /// <summary>
    /// Share of maximum health healed per second once regeneration runs, before REGENERATION_GAIN
    /// modifiers.
    /// </summary>
    public float regenMult = 1;
    /// <summary>
    /// True from a server dash until the next charge is added; while true the recharge delay is 1.5
    /// times longer.
    /// </summary>
    bool firstRecharge;

    [Header("Cadavre & Blood")]
    public GameObject cadavrePrefab;
    public ParticleSystem bloodProjection;
    public ParticleSystem bloodSplash;
    /// <summary>
    /// Scales the corpse blood splash: OnDestroy uses this times half the maximum health as the
    /// particle cap.
    /// </summary>
    public float bloodParticlePerPercent = 1f;
    /// <summary>
    /// Magnitude of the corpse push, scaled by the share of health the last hit took;
    /// deadForceSpeed is the duration given to AddForce.
    /// </summary>
    public float deadForce = 2;
    public float deadForceSpeed = 0.5f;


    MovementMotor2DOrtho movementMotor;


    /// <summary>
    /// Starts true so the low-health sound stays silent until health has first risen above 33
    /// percent.
    /// </summary>
    bool lowHealthSoundPlayed = true;
    /// <summary>
    /// Cleared by the server Update while regeneration is waiting; OnHeal uses it so only the first
    /// heal after regeneration resumes asks for a sound.
    /// </summary>
    bool isRegenerationSoundPlayed = true;
    /// <summary>
    /// Edge flags like this one let each local sound play once per change of state instead of every
    /// frame.
    /// </summary>
    bool isWeaponFullyReloadedSoundPlayed = true;
    bool isWeaponBurningSoundPlayed;


    /// <summary>
    /// -1 skips the dash-reload sound on the first frame, before any count has been seen.
    /// </summary>
    int previousDashCount = -1;



    /// <summary>
    /// Time of the last footstep sound and which foot comes next; Update alternates feet at most
    /// every 0.3 s.
    /// </summary>
    float lastFootstep;
    bool footstepLeft;

    /// <summary>
    /// Throttles the no-shoot sound of an overheated primary to one per 0.25 s.
    /// </summary>
    float lastTryShoot;

    /// <summary>
    /// Refilled each server frame with the last ultimate and last bonus power-up found in PowerUps.
    /// </summary>
    PowerUp cachePUUltimate;
    PowerUp cachePUBonus;


    ///////////////////////////////
    // SYNC VARIABLE from Server //
    ///////////////////////////////
    #region Sync Variables from server to client
    [SyncVar]
    public int IdPlayer;
    /// <summary>
    /// Whole percent stored in a float, truncated by the int cast: 37 of 120 health gives 30.
    /// </summary>
    [SyncVar]
    public float currentPourcHP;
    [SyncVar]
    public bool isInvincible;
    [SyncVar]
    public bool isBurning;
    [SyncVar]
    public int clientMaxDashCount;
    [SyncVar]
    public int clientCurrentDashCount;
    /// <summary>
    /// Recharge progress from 0 to 1 while JumpTimer plays, 0 when it is stopped, and
    /// float.MaxValue when dashing is turned off.
    /// </summary>
    [SyncVar]
    public float clientDashReloadTime;
    [SyncVar]
    public float currentBurnPourc;
    [SyncVar]
    public bool weaponIsBurning;
    /// <summary>
    /// 0 means no secondary weapon; otherwise a WeaponEnum value that clients pass to GiveWeaponTo.
    /// </summary>
    [SyncVar]
    public int secondaryWeaponId;
    [SyncVar]
    public float secondaryWeaponBurnPourc;
    /// <summary>
    /// Server time of the last shot; IsBushInvisible refuses bush cover for 4 s after it.
    /// </summary>
    [SyncVar]
    public float lastTimeShooting;
    /// <summary>
    /// Server-computed movement multiplier; FixedUpdate on every peer hands it to the motor.
    /// </summary>
    [SyncVar]
    public float currentMovementSpeedPower;
    [SyncVar]
    public float currentDashforce;
    /// <summary>
    /// Ultimate and bonus ids are 0 when none is held; their times carry timeLeftRatio.
    /// </summary>
    [SyncVar]
    public int currentUltimateId;
    [SyncVar]
    public int currentPowerupId;
    [SyncVar]
    public float currentUltimateTime;
    [SyncVar]
    public float currentPowerupTime;
    /// <summary>
    /// Server results of BULLET_DELAY and BULLET_BURN with a base of 1; clients copy them into
    /// local modifiers in Update.
    /// </summary>
    [SyncVar]
    public float shootDelaySkills;
    [SyncVar]
    public float burnAddPerSecondsSkills;
    /// <summary>
    /// Share of maximum health taken by the last damaging hit; OnDestroy clamps it to 0.25..1 for
    /// the corpse push.
    /// </summary>
    [SyncVar]
    public float lastReceivedDamageValue;
    /// <summary>
    /// Unit vector from the damage source toward this gladiator, or zero when there was no source.
    /// </summary>
    [SyncVar]
    public Vector2 lastReceivedDamageForce = Vector2.zero;
    [SyncVar]
    public bool isGhost;
    [SyncVar]
    public bool isRogue;
    #endregion

    /// <summary>
    /// Counter of active invincibility sources; the setter keeps Health.Invincible true while it is
    /// above 0.
    /// </summary>
    private int _invincibilityLevel;
    public int InvincibilityLevel {
        get
        {
            return _invincibilityLevel;
        }
        set
        {
            _invincibilityLevel = value;
            GetComponent<Health>().Invincible = _invincibilityLevel > 0;
        }
    }

    /// <summary>
    /// Holds the time a dash ends, so IsCurrentlyDashing stays true until the clock passes it.
    /// </summary>
    private float _lastDashTime;
    public bool IsCurrentlyDashing
    {
        get
        {
            return _lastDashTime > Time.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Captured in Start; previousPosition is then refreshed each Update to measure movement speed.
    /// </summary>
    public Vector2 startPosition = Vector2.zero;
    public Vector2 previousPosition = Vector2.zero;
    public Vector2 vectorSpeedRatio = Vector2.zero;

    /// <summary>
    /// Input direction; FixedUpdate feeds it to the motor and Jump refuses to dash while it is
    /// zero.
    /// </summary>
    public Vector3 CurrentDirection { get; set; }
    public ModifierSystem SkillSystem { get; set; }

    public int JumpCharges { get; set; }
    /// <summary>
    /// 0.25 s lockout between two dash attempts, reset by Jump.
    /// </summary>
    public GameTimer JumpingTimer { get; set; }
    //Cooldown entre deux dash
    public GameTimer JumpTimer { get; set; }
    /// <summary>
    /// Pause after a dash during which JumpTimer is held stopped; its length is 1 / (dash ratio /
    /// 20) seconds, 1 s at a ratio of 20.
    /// </summary>
    public GameTimer JumpSleepTimer { get; set; }

    /// <summary>
    /// Waits regenDelay after damage; once done, the server Update heals each frame.
    /// </summary>
    public GameTimer RegenTimer { get; set; }

    public WeaponHolder WeaponPrimary { get; set; }
    public WeaponHolder WeaponSecondary { get; set; }
    public bool IsShootingPrimary { get; set; }
    public bool IsShootingSecondary { get; set; }

    /// <summary>
    /// Paces radar notices of an enemy gladiator; Shooting resets it on each shot.
    /// </summary>
    public GameTimer LastShootingNotifyTimer { get; set; }


    /// <summary>
    /// Active power-ups, advanced and expired by the server Update and cleared by Dead.
    /// </summary>
    public List<PowerUp> PowerUps { get; private set; }

    public PlayerData PlayerData { get; set; }

    /// <summary>
    /// Runs before Start, so JumpCharges begins at the inspector value of baseJumpMaxCharges even
    /// when Start later sets that base to 0. The primary holder is the WeaponHolder already on the
    /// object, while the secondary one is added here.
    /// </summary>
    void Awake()
    {
        initializationTime = Time.timeSinceLevelLoad;
        movementMotor = GetComponent<MovementMotor2DOrtho>();
        WeaponPrimary = GetComponent<WeaponHolder>();
        WeaponSecondary = gameObject.AddComponent<WeaponHolder>();
        JumpCharges = baseJumpMaxCharges;
        PowerUps = new List<PowerUp>();
        IsShootingPrimary = false;
        IsShootingSecondary = false;
    }

    /// <summary>
    /// Menu ratios are divided by 20, so 20 leaves a stat unchanged: with gladiatorHpRatio 30 a
    /// maximum of 100 becomes ceil(100 * 1.5) = 150.
    /// </summary>
    void Start()
    {

        /////////////////////////////
        // Personalisation de base //
        /////////////////////////////
        //Ajout de la vie au personnage (selon % dans le menu...)
        GetComponent<Health>().maximum = Mathf.CeilToInt(GetComponent<Health>().maximum * (GameState.INSTANCE.gladiatorHpRatio / 20f));
        // Heals after scaling so the gladiator spawns at its new maximum.
        GetComponent<Health>().FullHeal();
        //Ajout de la vitesse au personnage (selon % dans le menu...)
        movementMotor.speedMax *= GameState.INSTANCE.gladiatorMovementSpeedRatio / 20f;
        // Acceleration and deceleration take the same factor as speedMax.
        movementMotor.accelerationMod *= GameState.INSTANCE.gladiatorMovementSpeedRatio / 20f;
        movementMotor.decelerationMod *= GameState.INSTANCE.gladiatorMovementSpeedRatio / 20f;

        //Ajout du ratio de dash au personnage (selon % dans le menu...)
        if (GameState.INSTANCE.gladiatorDashRegenRatio * 5 < 1)
        {
            // A dash ratio below 0.2 turns dashing off: JumpTimer stays null, and both Update and
            // Jump treat that as no dash.
            jumpDelay = float.MaxValue;
            baseJumpMaxCharges = 0;
        }
        else
        {
            // A ratio of 40 doubles the rate: the default delay of 2 s becomes 1 s.
            jumpDelay /= GameState.INSTANCE.gladiatorDashRegenRatio / 20f;
            JumpTimer = new GameTimer(jumpDelay, true);
            // SetDone is called right after construction so each timer starts in its done state.
            JumpTimer.SetDone();
        }
        RegenTimer = new GameTimer(regenDelay, true);
        RegenTimer.SetDone();


        JumpingTimer = new GameTimer(0.25f, true);
        JumpingTimer.SetDone();
        JumpSleepTimer = new GameTimer(1 / (GameState.INSTANCE.gladiatorDashRegenRatio / 20f), true);
        JumpSleepTimer.SetDone();


        // 5 s timer used by Update to notify the radar of enemies.
        LastShootingNotifyTimer = new GameTimer(5, true);

        startPosition = transform.position.ToVector2();
        previousPosition = transform.position.ToVector2();

        lowHealthSoundPlayed = true;
        // Links this gladiator to the first object tagged Player whose PlayerData.playerId equals
        // IdPlayer.
        if (IdPlayer >= 0)
        {
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < gos.Length; i++)
            {
                PlayerData pData = gos[i].GetComponent<PlayerData>();
                if (pData.playerId == IdPlayer)
                {
                    pData.CurrentGladiator = this.gameObject;

                    this.PlayerData = pData;

                    // On the owning client that is not also the server, lockstep mode selects
                    // interpolation with a short extrapolation limit; otherwise prediction with
                    // lag compensation is used.
                    if (PlayerData.LOCAL_PLAYERDATA.playerId == pData.playerId && !NetworkServer.active)
                    {
                        NetworkTransform2D networkTransform = GetComponent<NetworkTransform2D>();
                        networkTransform.interpolationMode = GameData.SINGLETON.lockstepMode;
                        networkTransform.predictionMode = !GameData.SINGLETON.lockstepMode;
                        networkTransform.clientServerPredictionLagCompensation = !GameData.SINGLETON.lockstepMode;
                        
                        if(GameData.SINGLETON.lockstepMode)
                            networkTransform.m_ExtrapolationLimit = 0.03f;
                    }

                    if (RadarUI.INSTANCE != null)
                        RadarUI.INSTANCE.Clean();

                    break;
                }
            }
            if (PlayerData != null)
            {
                // The ModifierSystem lives on the player object; Author points it at this
                // gladiator until Dead points it back.
                SkillSystem = PlayerData.GetComponent<ModifierSystem>();
                SkillSystem.Author = this.gameObject;
                // Only the server starts modifiers and grants respawn invincibility, 2 s before
                // RESPAWN_INVINCIBILITY modifiers.
                if (NetworkServer.active)
                {
                    SkillSystem.StartAllModifiers();

                    float invincibleTime = SkillSystem.UpdateValue(ModifierStatType.RESPAWN_INVINCIBILITY, 2);
                    SkillSystem.AddModifier(new SkillRespawn_Invincible(transform.position.ToVector2(), invincibleTime));
                }

                // Specialization, weapon and avatar are applied on every peer so each one builds
                // the same gladiator locally.
                PlayerData.Specialization.AddBonus(this);
                PlayerData.Weapon.GiveWeaponTo(this, false);

                spriteManager.avatar = PlayerData.Avatar;
                spriteManager.color = PlayerData.playerTeam;

                spriteManager.avatar.UpdateSpriteTileset(spriteManager);
                SkillSystem.Call(ModifierEventType.ON_SPAWN);
            }
        }

        // Without PlayerData, the client Update destroys the gladiator on its next frame.
        if (PlayerData == null)
        {
            Debug.LogError("Erreur lors de l'initialisation du gladiateur = PlayerData non initialisé");
        }

        // The respawn effect is placed half a unit up and one unit back on the z axis.
        if (GameOptions.IsGraphicHighQuality && !IsInvisible())
            Instantiate(GameData.SINGLETON.RespawnPrefab, transform.position.Duplicate() + Vector3.up * 0.5f + -Vector3.forward, Quaternion.identity);
    }

    void Update()
    {
        // A client drops this gladiator when it has no PlayerData or when its PlayerData now
        // points to another gladiator.
        if (!NetworkServer.active)
        {
            if (PlayerData == null || (PlayerData.CurrentGladiator != null && PlayerData.CurrentGladiator != this.gameObject))
            {
                Debug.LogError("Gladiator Lost.");
                Destroy(this.gameObject);
                return;
            }
        }
        
        if (NetworkServer.active)
        {
            //Synchronisation server -> client
            if (SkillSystem != null)
            {
                SkillSystem.Call(ModifierEventType.ON_UPDATE);
            }

            //Regeneration
            RegenTimer.SetDelay(SkillSystem.UpdateValue(ModifierStatType.REGENERATION_DELAY, regenDelay));
            // Once RegenTimer is done, each frame heals maximum * deltaTime * regenMult: with 100
            // health, a 0.02 s frame and a multiplier of 1, that is 2 health before
            // REGENERATION_GAIN. A gladiator at 0 health is not healed.
            if (RegenTimer.IsDone())
            {
                Health health = GetComponent<Health>();
                if (health.current > 0)
                {
                    float value = SkillSystem.UpdateValue(ModifierStatType.REGENERATION_GAIN, health.maximum * Time.deltaTime * regenMult);
                    health.Heal(gameObject, value);

                }
            }
            else
            {
                // Clearing the flag lets OnHeal ask for the regeneration sound on the first heal
                // after the wait ends.
                isRegenerationSoundPlayed = false;
            }

            //Gestion du dash
            if (JumpTimer != null)
            {
                // Modifiers may return fractions, so the cap is rounded to the nearest whole
                // charge.
                realJumpMaxCharges = Mathf.RoundToInt(SkillSystem.UpdateValue(ModifierStatType.DASH_MAXIMUM, baseJumpMaxCharges));

                // Recharge runs only after the post-dash pause: the first frame starts JumpTimer,
                // and later frames refresh its delay and add charges when it finishes. With
                // firstRecharge set, a 2 s delay becomes 3 s.
                if (JumpSleepTimer.IsDone())
                {
                    if (!JumpTimer.IsPlaying())
                        JumpTimer.Start();
                    else
                    {
                        JumpTimer.SetDelay(SkillSystem.UpdateValue(ModifierStatType.DASH_DELAY, jumpDelay * (!firstRecharge ? 1 : 1.5f)));
                        if (JumpTimer.IsDone())
                        {
                            // The count from ResetSynchro is added, and IncrementCharges caps the
                            // total at realJumpMaxCharges.
                            IncrementCharges(JumpTimer.ResetSynchro());
                        }
                    }
                }
                else
                {
                    // During the pause the recharge is reset and stopped, so progress made before
                    // a dash does not carry over.
                    JumpTimer.Reset();
                    JumpTimer.Stop();
                }
            }
            else
            {
                // With dashing off, clients are told the maximum is 0.
                realJumpMaxCharges = 0;
            }

            //Mis a jour de la force des dash
            currentDashforce = SkillSystem.UpdateValue(ModifierStatType.DASH_FORCE, jumpForce);

            //Mis a jour des armes
            if (WeaponSecondary.CurrentWeaponData != null && WeaponSecondary.IsBurning)
                WeaponSecondary.SetWeaponData(null);

            //Mis a jour des bonnus
            for (int i = PowerUps.Count - 1; i >= 0; i--)
            {
                // Walks backward so RemoveAt does not skip the next entry.
                PowerUp power = PowerUps[i];
                power.Update();
                if (power.IsFinish())
                {
                    power.EndPower();
                    PowerUps.RemoveAt(i);


                    // The power-up lost sound is sent only for human players.
                    if (PlayerData.IsPlayer)
                    {
                        PlayerData.PlayerNetwork.RpcPlayGlobalGameSound((int)SoundsGame_Enum.POWERUP_LOST, 1f);
                    }
                }
            }

            //Update de la taille de la vue en fonction de la taille du gladiateur
            Transform tr = transform.FindChild("AIView");
            // The AI sight radius is the inverse of the scale: a scale of 2 gives 0.5.
            if (tr != null)
            {
                tr.GetComponent<Sight2DListener>().UpdateRadius(1 / transform.localScale.x);
            }

            //Force shoot
            if (this.IsShootingSecondary)
            {
                // While both triggers are held, the secondary weapon takes priority.
                Shooting(PlayerData.CurrentAim, true);
            }
            else if (this.IsShootingPrimary)
            {
                Shooting(PlayerData.CurrentAim, false);
            }
        }
        else if (!GameData.SINGLETON.lockstepMode)
        {

            if (this.IsShootingSecondary)
            {
                // Clients outside lockstep mode play the shoot animation locally instead of
                // waiting for the server.
                spriteManager.SimulateOnShoot(true);
            }
            else if (this.IsShootingPrimary)
            {
                spriteManager.SimulateOnShoot(false);
            }        
            // Reconciliation limits widen to 0.5 while a push or dash force is active.
            GetComponent<NetworkTransform2D>().slowReconciliationMax = (!GetComponent<Force2DSimulation>().IsForceActive()) ? 0.25f : 0.5f;
            GetComponent<NetworkTransform2D>().slowReconciliationMin = (!GetComponent<Force2DSimulation>().IsForceActive()) ? 0.1f : 0.5f;
        }
        

        // Server-side values are copied into the SyncVars here, after the logic above has updated
        // them this frame.
        if (NetworkServer.active)
        {
            //Gestion server += variables authority
            Health health = GetComponent<Health>();

            currentPourcHP = (int)((health.current / health.maximum) * 100);
            isInvincible = health.Invincible;

            clientCurrentDashCount = JumpCharges;
            clientMaxDashCount = realJumpMaxCharges;
            // With a 3 s recharge and 1.5 s elapsed, this gives 0.5.
            clientDashReloadTime = (JumpTimer != null ? JumpTimer.IsPlaying() ? JumpTimer.GetTime() / JumpTimer.GetDelay() : 0 : float.MaxValue); ;
            currentBurnPourc = WeaponPrimary.CurrentBurnPourc;
            weaponIsBurning = WeaponPrimary.IsBurning;

            secondaryWeaponId = (WeaponSecondary.CurrentWeaponData == null ? 0 : (int)WeaponSecondary.CurrentWeaponData.WeaponType);
            secondaryWeaponBurnPourc = (WeaponSecondary.CurrentWeaponData == null ? 0 : WeaponSecondary.CurrentBurnPourc);
            // Holds what Bush.GetBushId returns for this gladiator; IsBushInvisible treats values
            // below 0 as no bush.
            currentBushInvisibleId = Bush.GetBushId(this);

            IModifier burnModifier = SkillSystem.GetModifierByName("Burn");
            isBurning = (burnModifier != null);

            cachePUUltimate = null;
            cachePUBonus = null;
            // When several power-ups of one type are held, the last one in the list is reported.
            for (int i = 0; i < PowerUps.Count; i++)
            {
                if (PowerUps[i].power.GetPowerUpType() == PowerUpTypeEnum.ULTIMATE)
                {
                    cachePUUltimate = PowerUps[i];
                }
                else if (PowerUps[i].power.GetPowerUpType() == PowerUpTypeEnum.BONUS)
                {
                    cachePUBonus = PowerUps[i];
                }
            }

            currentUltimateId = (cachePUUltimate == null ? 0 : (int)cachePUUltimate.power);
            currentUltimateTime = (cachePUUltimate == null ? 0 : cachePUUltimate.timeLeftRatio);

            currentPowerupId = (cachePUBonus == null ? 0 : (int)cachePUBonus.power);
            currentPowerupTime = (cachePUBonus == null ? 0 : cachePUBonus.timeLeftRatio);

            shootDelaySkills = SkillSystem.UpdateValue(ModifierStatType.BULLET_DELAY, 1);
            burnAddPerSecondsSkills = SkillSystem.UpdateValue(ModifierStatType.BULLET_BURN, 1);

            isGhost = SkillSystem.GetModifierByName("Ghost") != null;
            isRogue = SkillSystem.GetModifierByName("Rogue") != null;
            // Sets all 31 low bits of the dirty mask each server frame so every SyncVar is sent.
            this.SetDirtyBit(int.MaxValue);
        }
        else
        {
            // Clients rebuild the secondary weapon from the synced id, giving a new one only when
            // the type differs.
            if (secondaryWeaponId <= 0)
            {
                if (WeaponSecondary.CurrentWeaponData != null)
                {
                    WeaponSecondary.SetWeaponData(null);
                }
            }
            else
            {
                WeaponEnum we = (WeaponEnum)secondaryWeaponId;
                if (WeaponSecondary.CurrentWeaponData == null || WeaponSecondary.CurrentWeaponData.WeaponType != we)
                {
                    we.GiveWeaponTo(this, true);
                }
            }


            // The client modifiers are created once, then fed the server's multipliers each frame,
            // so local UpdateValue calls for these stats use the server's numbers.
            BasicModifierStat bulletDelayClientModifier = SkillSystem.GetModifierByName("BulletDelayClient") as BasicModifierStat;
            if (bulletDelayClientModifier == null)
            {
                SkillSystem.AddModifier(new BasicModifierStat("BulletDelayClient", string.Empty, ModifierStatType.BULLET_DELAY, BasicModifierStat_UpdateType.MULT, 1, 1));
                bulletDelayClientModifier = SkillSystem.GetModifierByName("BulletDelayClient") as BasicModifierStat;
            }
            bulletDelayClientModifier.BaseValue = shootDelaySkills;
            BasicModifierStat bulletBurnClientModifier = SkillSystem.GetModifierByName("BulletBurnClient") as BasicModifierStat;
            if (bulletBurnClientModifier == null)
            {
                SkillSystem.AddModifier(new BasicModifierStat("BulletBurnClient", string.Empty, ModifierStatType.BULLET_BURN, BasicModifierStat_UpdateType.MULT, 1, 1));
                bulletBurnClientModifier = SkillSystem.GetModifierByName("BulletBurnClient") as BasicModifierStat;
            }
            bulletBurnClientModifier.BaseValue = burnAddPerSecondsSkills;
        }

        // Bush visibility is checked on every peer, from the point of view of the local player's
        // gladiator.
        CheckBushVisibility();
        // Teammates are shown on the radar every frame; enemies stop the timer while an object
        // tagged Loot exists or while they are invisible, and otherwise are notified each time the
        // timer finishes.
        if (PlayerData.playerTeam == PlayerData.LOCAL_PLAYERDATA.playerTeam)
        {
            RadarUI.INSTANCE.NotifyGladiator(this, 1f, true);
        }
        else if (GameObject.FindGameObjectWithTag("Loot") != null || IsInvisible())
        {
            LastShootingNotifyTimer.Stop();
        }
        else
        {
            if (!LastShootingNotifyTimer.IsPlaying())
                LastShootingNotifyTimer.Start();
            if (LastShootingNotifyTimer.IsDone())
            {
                LastShootingNotifyTimer.Reset();
                // Same Reset and AddTime(-4) as after a shot in Shooting, followed by a 4 s radar
                // notice.
                LastShootingNotifyTimer.AddTime(-4);
                RadarUI.INSTANCE.NotifyGladiator(this, 4, true);
            }
        }

        //ANIMATION VITESSE CALCUL
        Vector2 direction_move = (transform.position.ToVector2() - previousPosition);
        // Speed per second over the last frame, in world units.
        Vector2 speed = direction_move / Time.deltaTime;
               
        this.vectorSpeedRatio = speed / baseMovementAnimationSpeed;
        previousPosition = transform.position.ToVector2();

        
        // Footsteps play every 0.3 s while moving above 10 percent of the base speed, alternating
        // feet. The local gladiator is at 0.125 volume, others at 0.25, and ghosts at half of
        // that.
        if (vectorSpeedRatio.magnitude > 0.1f)
        {
            if (lastFootstep + 0.3f < Time.timeSinceLevelLoad)
            {
                float volume = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator == this.gameObject ? 0.125f : 0.25f);
                volume = (isGhost ? volume * 0.5f : volume);
                SoundsData.INSTANCE.PlayGameSound((!footstepLeft ? SoundsGame_Enum.GLADIATOR_FOOTSTEPLEFT : SoundsGame_Enum.GLADIATOR_FOOTSTEPRIGHT), transform.position.ToVector2(), volume);
                footstepLeft = !footstepLeft;
                lastFootstep = Time.timeSinceLevelLoad;
            }
        }
                
        //Ajout des son local
        if (this.PlayerData != null && PlayerData.LOCAL_PLAYERDATA == this.PlayerData)
        {
            // The low-health sound rearms only after health goes back above 33 percent.
            if (!lowHealthSoundPlayed && currentPourcHP <= 33f)
            {
                lowHealthSoundPlayed = true;
                SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONNEARLYDEAD, null, 1f);
            }
            else if (lowHealthSoundPlayed && currentPourcHP > 33)
            {
                lowHealthSoundPlayed = false;
            }

            // Plays the reload sound when the synced burn falls back under 0.001 after having
            // risen above it.
            if (isWeaponFullyReloadedSoundPlayed && currentBurnPourc > 0.001f)
            {
                isWeaponFullyReloadedSoundPlayed = false;
            }
            else if (!isWeaponFullyReloadedSoundPlayed && currentBurnPourc < 0.001f)
            {
                isWeaponFullyReloadedSoundPlayed = true;
                SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONRELOAD, null, 1f);
            }

            // Reacts to the synced count rising, so both recharges and kill bonuses play the
            // sound.
            if (previousDashCount >= 0 && previousDashCount < clientCurrentDashCount)
            {
                SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONDASHRELOAD, null, 0.75f);
            }
            previousDashCount = clientCurrentDashCount;


            // Both overheat sounds play once when the primary weapon starts burning.
            if (isWeaponBurningSoundPlayed && !weaponIsBurning)
            {
                isWeaponBurningSoundPlayed = false;
            }
            else if (!isWeaponBurningSoundPlayed && weaponIsBurning)
            {
                isWeaponBurningSoundPlayed = true;
                SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONNOSHOOT, null, 1f);
                SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_OVERLOAD, null, 1);
            }
        }
        
        // Clearing the ghost memo while invisible makes UpdateGhost apply the half alpha again
        // once the gladiator is visible, because visibility changes overwrite sprite alpha.
        if (IsInvisible())
            _ghostMemo = false;
        else
            UpdateGhost();

        spriteManager.rogueMode = isRogue;
    }

    void FixedUpdate()
    {
        //Gestion des inputs en fonction du type de deplacement
        if (movementMotor.movementType != MovementMotor_Type.LERP)
        {
            movementMotor.InputHorizontal = CurrentDirection.x;
            movementMotor.InputVertical = CurrentDirection.y;
        }

        //Affectation de la vitesse du joueur
        if (NetworkServer.active)
        {
            // Only the server evaluates MOVEMENT_SPEED; clients apply the synced result.
            currentMovementSpeedPower = (SkillSystem == null ? 1 : SkillSystem.UpdateValue(ModifierStatType.MOVEMENT_SPEED, 1));
        }
        movementMotor.SpeedMod = currentMovementSpeedPower;
    }

    /// <summary>
    /// Only sets flags; the server Update reads them and calls Shooting each frame.
    /// </summary>
    public void SetShootMode(bool mode, bool secondaryShoot)
    {
        if (secondaryShoot)
            IsShootingSecondary = mode;
        else
            IsShootingPrimary = mode;
    }

    /// <summary>
    /// Fires once right away, without touching the held-fire flags.
    /// </summary>
    public void ForceShoot(Vector2 shootDirection, bool secondaryWeapon)
    {
        this.Shooting(shootDirection, secondaryWeapon);
    }

    /// <summary>
    /// Offsets the spawn along the direction by bulletSize * shootOutDecal: a size of 1 with a
    /// decal of 0.5 facing (1,0) moves it 0.5 units right, plus 0.01 on z.
    /// </summary>
    public Vector3 GetShootOutPosition(Vector2 direction, float bulletSize)
    {
        return shootOut.position.Duplicate(transform.position.z) + direction.ToVector3() * (bulletSize * shootOutDecal) + Vector3.forward * 0.01f;
    }

    /// <summary>
    /// The attempt is wrapped by BEFORE_SHOOT and AFTER_SHOOT events that carry a "secondaryweapon"
    /// flag. Without secondary weapon data, a secondary shot falls back to the primary holder.
    /// </summary>
    [Server]
    void Shooting(Vector2 shootDirection, bool secondaryWeapon)
    {
        ///// Appel modificateur
        /// 
        if (SkillSystem != null)
        {
            ModifierHandlerArgs args = new ModifierHandlerArgs();
            args.OptionalParameters.Add("secondaryweapon", secondaryWeapon); 
            SkillSystem.Call(ModifierEventType.BEFORE_SHOOT, args);
        }

        WeaponHolder holder = (secondaryWeapon && WeaponSecondary.CurrentWeaponData != null ? WeaponSecondary : WeaponPrimary);

        // The bonus bullet count is replaced by the BULLET_COUNT result only for this Shoot call
        // and restored after it, so the modifier does not stack from shot to shot.
        int baseCount = holder.BonusBulletCount;

        holder.BonusBulletCount = (int)SkillSystem.UpdateValue(ModifierStatType.BULLET_COUNT, holder.BonusBulletCount);
        int shootCount;
        bool hasShoot = holder.Shoot(GetShootOutPosition(shootDirection, 1.145f * holder.CurrentWeaponData.BulletSize), shootDirection, out shootCount);
        holder.BonusBulletCount = baseCount;
        
        if (hasShoot)
        {
            PlayerData.PlayerNetwork.RpcGladiatorShootAnim(holder.CurrentWeaponData.ShootDelay, secondaryWeapon);

            float burnPourc = holder.CurrentBurnPourc;
            // Shake strength: ShootDelay 0.2, DamagePerSecond 100, 3 bullets and knockback 1 give
            // 0.2 * 1 * 1.5 * 1 = 0.3.
            float screenShackForce = holder.CurrentWeaponData.ShootDelay *
                (holder.CurrentWeaponData.DamagePerSecond / 100f) * (1 + ((shootCount - 1) * 0.25f)) * holder.CurrentWeaponData.KnockbackPower;

            // A recent dash, seen through the DashPenalty modifier, cuts the shake to a tenth.
            if (SkillSystem.GetModifierByName("DashPenalty") != null)
            {
                screenShackForce /= 10f;
            }

            // The shake points against the shot with up to 5 degrees of jitter and is scaled by
            // 0.75 + burn * 0.5, so a cold weapon gives 0.75 and a full burn 1.25, then by a
            // random 0.95..1.05.
            float baseAngle = (-shootDirection.normalized).ToAngle(false);
            float deviation = UnityEngine.Random.Range(-5f, 5);
            baseAngle += deviation;
            Vector2 sScreenShackForceVector = baseAngle.GetVectorDirectionFromAngle();
            sScreenShackForceVector = sScreenShackForceVector * screenShackForce * (1 + (burnPourc * 0.5f) - 0.25f) * UnityEngine.Random.Range(0.95f, 1.05f);
            
            if (this.PlayerData != null && PlayerData.IsPlayer)
                this.PlayerData.PlayerNetwork.RpcScreenShake(sScreenShackForceVector, 0);

            // Firing one holder adds 0.25 s of reload to the other when they hold different weapon
            // data.
            float shootReload = 0.25f;
            if (holder == WeaponPrimary && WeaponSecondary.CurrentWeaponData != null && WeaponSecondary.CurrentWeaponData != WeaponPrimary.CurrentWeaponData)
            {
                WeaponSecondary.ReloadShot(shootReload);
            }
            else if (holder == WeaponSecondary && WeaponPrimary.CurrentWeaponData != null && WeaponSecondary.CurrentWeaponData != WeaponPrimary.CurrentWeaponData)
            {
                WeaponPrimary.ReloadShot(shootReload);
            }

            // Marks the shot for bush visibility and restarts the radar pacing, with a 4 s notice
            // sent to clients.
            lastTimeShooting = Time.timeSinceLevelLoad;
            LastShootingNotifyTimer.Reset();
            LastShootingNotifyTimer.AddTime(-4);
            this.PlayerData.PlayerNetwork.RpcNotifyGladiator(this.gameObject, 4, false);
        }
        else if (holder == WeaponPrimary && weaponIsBurning && lastTryShoot + 0.25f < Time.timeSinceLevelLoad)
        {
            // Empty-trigger feedback, only for the primary weapon while it is overheated.
            PlayerData.PlayerNetwork.RpcPlayGlobalGameSound((int)SoundsGame_Enum.PLAYER_ONNOSHOOT, 0.75f);
            lastTryShoot = Time.timeSinceLevelLoad;
        }

        if (SkillSystem != null)
        {
            ModifierHandlerArgs args = new ModifierHandlerArgs();
            args.OptionalParameters.Add("secondaryweapon", secondaryWeapon);
            SkillSystem.Call(ModifierEventType.AFTER_SHOOT, args);
        }
    }

    /// <summary>
    /// Runs on both the server and the owning client: the client predicts the force and animation,
    /// and only the server changes charges, timers and modifiers. A zero direction or an unfinished
    /// JumpingTimer blocks the dash silently.
    /// </summary>
    public void Jump()
    {
        //Bloquage du dash en fonction de la direction's
        if (CurrentDirection.x != 0 || CurrentDirection.y != 0)
        {
            //Bloquage du dash en fonction du timer
            if (!JumpingTimer.IsDone())
                return;
        }
        else
            return;

        //Verification de la possibilité du dash
        if (JumpTimer == null
            || (NetworkServer.active && JumpCharges <= 0)
            || (!NetworkServer.active && clientCurrentDashCount <= 0))
        {
            // When no charge is left, only the local player hears the refusal sound.
            if (this.PlayerData != null && PlayerData.LOCAL_PLAYERDATA == this.PlayerData)
            {
                SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONNODASH, null, 0.75f);
            }
            return;
        }
        // Starts the 0.25 s lockout before another dash.
        JumpingTimer.Reset();

        //Force (PS : en rappel rapide elle se cumule)
        clientCurrentDashCount--;
        // The client also applies the force and lowers its synced count locally, so the dash
        // starts before the server's values arrive.
        GetComponent<Force2DSimulation>().AddForce((CurrentDirection.normalized * currentDashforce), jumpDuration);
        spriteManager.OnDash(jumpDuration);
        SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.GLADIATOR_ONDASH, transform.position.ToVector2(), 0.25f);

        if (NetworkServer.active)
        {
            // The server tells clients to animate; clients animate themselves right away.
            RpcClientJump();
        }
        else
        {
            //force anim pour rendre l'anim +fluide
            spriteManager.OnDash(jumpDuration);
        }
       
        //ajout du temps d'attente pendant le dash
        _lastDashTime = Time.timeSinceLevelLoad + jumpDuration;

        // The server starts the post-dash pause, stops the recharge, spends a charge and sets
        // firstRecharge so the next recharge takes 1.5 times as long.
        if (NetworkServer.active)
        {
            //Début du rappel
            JumpSleepTimer.Reset();
            if (JumpTimer != null)
            {
                JumpTimer.Stop();
            }

            //incrementation du compteur
            JumpCharges -= 1;
            firstRecharge = true;


            //Appel des modificateurs (comme invincibilité)
            IModifier modif = SkillSystem.GetModifierByName("Dash");
            // An existing Dash modifier is only extended, never shortened: its remaining time is
            // Delay + TimeStarted minus now, measured on realtimeSinceStartup.
            float newSkillTime = SkillSystem.UpdateValue(ModifierStatType.DASH_INVINCIBILITY, jumpDuration * jumpInvincibilityRatio);
            if (modif == null)
                SkillSystem.AddModifier(new SkillTemp_Dash("Dash", string.Empty, newSkillTime));
            else if (modif.Delay + modif.TimeStarted - Time.realtimeSinceStartup < newSkillTime)
            {
                modif.Delay = newSkillTime;
                modif.TimeStarted = Time.realtimeSinceStartup;
            }

            //On retire du temps en fonction du dash
            WeaponPrimary.ReloadShot(newSkillTime * jumpFirePenaltyRatio);
            WeaponSecondary.ReloadShot(newSkillTime * jumpFirePenaltyRatio);

            SkillSystem.Call(ModifierEventType.ON_DASH);
            transform.FindChild("SpecialCollision").GetComponent<GladiatorSpecialCollision>().Clean();
        }

    }

    /// <summary>
    /// Plays the dash animation for other players' gladiators, on the host, and in lockstep mode;
    /// the owning predicting client already played it in Jump.
    /// </summary>
    [ClientRpc]
    void RpcClientJump()
    {
        if(PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != this.gameObject || NetworkServer.active || GameData.SINGLETON.lockstepMode)
            spriteManager.OnDash(jumpDuration);
    }

    /// <summary>
    /// Applies the push locally for 0.5 s and relays it through the player's network object.
    /// </summary>
    public void PushPlayer(Vector2 force)
    {
        GetComponent<Force2DSimulation>().AddForce(force, 0.5f);
        PlayerData.PlayerNetwork.RpcPushPlayer(force);
    }

    /// <summary>
    /// Handles death on the server: score sharing, power-up drop, kill messages, scoring of
    /// hitters, killer rewards, AI upkeep and the ON_DEAD event, then destroys the object.
    /// </summary>
    [Server]
    public void Dead(GameObject lastKiller)
    {
        //Partage du score
        GameObject[] obs = GameObject.FindGameObjectsWithTag("Player");
        // Each Player object on this gladiator's team, its own player included, is passed to
        // SplitHitScore.
        foreach (GameObject go in obs)
        {
            PlayerData pData = go.GetComponent<PlayerData>();
            if (pData.playerTeam == PlayerData.playerTeam)
            {
                GetComponent<Health>().SplitHitScore(go);
            }
        }

        //Gestion points de vie
        Dictionary<GameObject, float> hitAuthors = GetComponent<Health>().HitAuthors;

        //Score
        float _maxHealth = GetComponent<Health>().maximum;
        
        //Spawn du pouvoir
        float maxTimeLeftRatio = 0;
        PowerUp power = null;
        // Every power-up is ended and removed; only the unfinished one with the highest
        // timeLeftRatio is dropped at the death spot.
        for (int i = PowerUps.Count - 1; i >= 0; i--)
        {
            PowerUp powerUpSelect = PowerUps[i];
            if (powerUpSelect.timeLeftRatio > maxTimeLeftRatio && !powerUpSelect.IsFinish())
            {
                power = powerUpSelect;
                maxTimeLeftRatio = power.timeLeftRatio;
            }
            powerUpSelect.EndPower();
            PowerUps.RemoveAt(i);
        }
        if (power != null)
            power.DropPower(transform.position);

        //Deletion de tout les skills temporaire
        SkillSystem.RemoveModifiersByGroup("Temporary");
        // The modifier system stays on the player object, so its Author moves back there before
        // this gladiator is destroyed.
        if (PlayerData != null)
        {
            SkillSystem.Author = PlayerData.gameObject;
        }

        if(PlayerData != null)
        {
            PlayerData pCLastKiller = null;
            if(lastKiller != null)
            {
                pCLastKiller = lastKiller.GetComponent<PlayerData>();
            }

            if (PlayerData.IsPlayer)
            {
                if (pCLastKiller != null)
                {
                    PlayerData.PlayerNetwork.RpcGameMessage("Killed by " + pCLastKiller.playerName, true, true);
                }
                else
                {
                    PlayerData.PlayerNetwork.RpcGameMessage("You die", true, true);
                }
                PlayerData.PlayerNetwork.RpcKillNotify(false, -100);
            }

            // Hitters below 1 percent of maximum health are skipped; others earn round(share *
            // 100): 45 damage on 150 health gives 30.
            foreach (KeyValuePair<GameObject, float> ha in hitAuthors)
            {
                if (ha.Value / _maxHealth < 0.01f)
                    continue;
                PlayerData pCAuthor = ha.Key.GetComponent<PlayerData>();
                if (pCAuthor == null)
                    continue;
                float given = Mathf.Round((ha.Value / _maxHealth) * 100);

                // AddScore returns the score actually granted; human hitters see messages only
                // when it is positive.
                float actualScore = pCAuthor.AddScore(PlayerData, given);
                if (pCAuthor.IsPlayer && actualScore > 0)
                {
                    pCAuthor.PlayerNetwork.RpcFloatingText(actualScore.ToString().ToUpper(), gameObject.transform.position, 1.5f, 2, Color.white);
                    pCAuthor.PlayerNetwork.RpcGameMessage("Kill " + PlayerData.playerName + " +" + actualScore, true, false);
                    pCAuthor.PlayerNetwork.RpcKillNotify(true, (int)given);
                }
            }


            if (pCLastKiller != null && pCLastKiller.CurrentGladiator != null)
            {
                // The killer's gladiator gets its kill rewards through OnKill.
                pCLastKiller.CurrentGladiator.GetComponent<Gladiator>().OnKill(this);
            }

            PlayerData.CurrentGladiator = null;
            PlayerData.PlayerMode = PlayerMode.DEAD;

            if(!PlayerData.IsPlayer)
            {
                if(pCLastKiller != null && pCLastKiller.IsPlayer)
                {
                    // An AI killed by a human loses one LevelPenalty point; OnKill adds one when
                    // an AI kills a human.
                    PlayerData.GetComponent<AIRule>().LevelPenalty -= 1;
                }
                PlayerData.GetComponent<ArtificialIntelligence>().ResetBehavior();
            }

            ModifierHandlerArgs args = new ModifierHandlerArgs();
            args.OptionalParameters.Add("position", transform.position.Duplicate());
            SkillSystem.Call(ModifierEventType.ON_DEAD, args);
        }

        // The shot particle effect is detached and left to finish on its own instead of vanishing
        // with the gladiator.
        if (spriteManager.bulletShot != null)
        {
            spriteManager.bulletShot.transform.SetParent(null, true);
            spriteManager.bulletShot.transform.localScale = Vector3.one;
            spriteManager.bulletShot.GetComponent<ParticleSystemExtension>().DestroyWhenFinish = true;
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Runs on each peer where the gladiator is destroyed. It spawns a corpse that disappears after
    /// 15 s, copies avatar, color and facing, and pushes it along the last damage direction.
    /// </summary>
    public void OnDestroy()
    {
        GameObject go = GameObject.Instantiate(cadavrePrefab, transform.position.Duplicate(), Quaternion.identity) as GameObject;
        GladiatorSpriteManager sm = go.transform.GetChild(0).GetComponent<GladiatorSpriteManager>();
        DestroyAuto da = go.AddComponent<DestroyAuto>();
        da.delay = 15;

        sm.avatar = spriteManager.avatar;
        sm.color = spriteManager.color;

        sm.SetProperties();
        sm.avatar.UpdateSpriteTileset(sm);

        if (spriteManager.IsDroite)
            sm.Rotate(true);

        sm.OnDead();

        // The push is the damage share clamped to 0.25..1, times deadForce: a 0.1 share with the
        // default 2 gives 0.5 over deadForceSpeed seconds.
        go.GetComponent<Force2DSimulation>().AddForce((lastReceivedDamageForce.normalized *
            (lastReceivedDamageValue > 1 ? 1 : (lastReceivedDamageValue < 0.25f ? 0.25f : lastReceivedDamageValue)) *
            deadForce), deadForceSpeed);

        if (GameOptions.IsGraphicHighQuality)
        {
            ParticleSystem blood = GameObject.Instantiate(bloodSplash, transform.position.Duplicate() + Vector3.forward * 0.005f, Quaternion.identity) as ParticleSystem;
            // With 100 maximum health and 1 particle per percent, the splash is capped at 50
            // particles.
            blood.maxParticles = (int)(bloodParticlePerPercent * (GetComponent<Health>().maximum / 2));
        }
    }

    /// <summary>
    /// A kill advances RegenTimer by half its delay and grants one dash charge, capped at the
    /// maximum. Resetting JumpTimer restarts the current recharge from zero.
    /// </summary>
    [Server]
    public void OnKill(Gladiator victim)
    {

        /////////////////
        // Regeneration
        RegenTimer.AddTime(RegenTimer.GetDelay() / 2);

        /////////////////
        // Dash
        IncrementCharges(1);
        if (JumpTimer != null)
            JumpTimer.Reset();

        if (this.PlayerData != null && !this.PlayerData.IsPlayer && victim.PlayerData != null && victim.PlayerData.IsPlayer)
        {
            this.PlayerData.GetComponent<AIRule>().LevelPenalty += 1;
        }

        /////////////////
        // Modifier System
        ModifierHandlerArgs args = new ModifierHandlerArgs();
        args.TargetGameObject = victim.gameObject;
        SkillSystem.Call(ModifierEventType.ON_KILL, args);
    }

    /// <summary>
    /// Clamps at realJumpMaxCharges: 2 charges with a maximum of 2 plus 1 stays 2. It also ends the
    /// slower first recharge.
    /// </summary>
    public void IncrementCharges(int number)
    {
        JumpCharges += number;
        JumpCharges = JumpCharges <= realJumpMaxCharges ? JumpCharges : realJumpMaxCharges;
        firstRecharge = false;
    }

    /// <summary>
    /// Divides by the victim's ENDURANCE, evaluated with the attacker's gladiator as target: an
    /// endurance of 2 turns 30 damage into 15.
    /// </summary>
    private float GetFinalDamage(PlayerData author, GameObject objectUsed, float baseDamage)
    {
        ModifierHandlerArgs args = new ModifierHandlerArgs();
        args.TargetGameObject = author.CurrentGladiator;
        args.OptionalParameters.Add("objectused", objectUsed);
        return (baseDamage / SkillSystem.UpdateValue(ModifierStatType.ENDURANCE, 1, args));
    }

    /// <summary>
    /// Returns what health.Hit reports as done, or 0 when the hit is refused.
    /// </summary>
    [Server]
    public float OnHurt(PlayerData attacker, GameObject used, float damage, bool forceOnTeammate)
    {
        // Teammates, oneself included, are spared unless the damage is forced (explosions).
        if (attacker == null || PlayerData == null || (!forceOnTeammate && attacker.playerTeam == PlayerData.playerTeam))
            return 0;

        Health health = GetComponent<Health>();
        // Taken before the hit so BEFORE_DYING fires only on the hit that brings health from above
        // 0 to 0 or below.
        bool wasAlive = health.current > 0;
        GameObject attackerGladiator = attacker.CurrentGladiator;

        ModifierHandlerArgs args = new ModifierHandlerArgs();
        args.TargetGameObject = attackerGladiator;
        args.OptionalParameters.Add("objectused", used);
        // ON_VICTIM_HIT fires before any reduction, even when the hit then does no damage.
        SkillSystem.Call(ModifierEventType.ON_VICTIM_HIT, args);

        float finalDamage = GetFinalDamage(attacker, used, damage);
        // One's own damage goes through the insurance; below zero it heals.
        if (attacker == PlayerData)
            finalDamage = SkillSystem.UpdateValue(ModifierStatType.ASSURANCE, finalDamage);
        // The player object is the hit author, so the kill score goes to the player.
        float damageDone = health.Hit(attacker.gameObject, finalDamage);
        // Added to the same args so ON_VICTIM_HURT and BEFORE_DYING can read the damage done.
        args.OptionalParameters.Add("damage_done", damageDone);

        if (damageDone > 0)
        {
            // The corpse is pushed away from what hit, by the hit's share of the maximum health.
            lastReceivedDamageValue = finalDamage / health.maximum;
            // The push direction comes from the object used when given, otherwise from the
            // attacker's gladiator.
            GameObject source = (used != null ? used : attackerGladiator);
            lastReceivedDamageForce = (source != null ? (transform.position.ToVector2() - source.transform.position.ToVector2()).normalized : Vector2.zero);
            // Any damaging hit restarts the wait before regeneration.
            RegenTimer.Reset();

            SkillSystem.Call(ModifierEventType.ON_VICTIM_HURT, args);
            if (wasAlive && health.current <= 0)
                SkillSystem.Call(ModifierEventType.BEFORE_DYING, args);

            PlayerData.PlayerNetwork.RpcGladiatorHurt(attacker.playerId, lastReceivedDamageValue);
        }

        // The attacker's skills hear of the hit while it has a gladiator.
        if (attackerGladiator != null && attacker != PlayerData)
        {
            // damage_done may be 0 here when the hit was absorbed.
            ModifierHandlerArgs attackerArgs = new ModifierHandlerArgs();
            attackerArgs.TargetGameObject = gameObject;
            attackerArgs.OptionalParameters.Add("objectused", used);
            attackerArgs.OptionalParameters.Add("damage_done", damageDone);
            attackerGladiator.GetComponent<Gladiator>().SkillSystem.Call(ModifierEventType.ON_ATTACKER_HIT, attackerArgs);
        }

        // AI players are told who hurt them.
        if (!PlayerData.IsPlayer)
            PlayerData.GetComponent<AIRule>().OnHurt(attacker);

        return damageDone;
    }

    #region INVISIBILITY & GHOST

    /// <summary>
    /// Each call raises or lowers the invisibility count on all clients, so adds and removes must
    /// come in pairs.
    /// </summary>
    public void SetInvisibility(bool add)
    {
        RpcInvisibility(add);
    }

    /// <summary>
    /// Acts only when the count crosses zero. Invisible enemies go to alpha 0, while teammates stay
    /// at least at 0.5.
    /// </summary>
    void UpdateVisibility()
    {
        if (_invisbilityMemo && _invisibilityLevel > 0 || !_invisbilityMemo && _invisibilityLevel <= 0)
            return;
        _invisbilityMemo = _invisibilityLevel > 0;

        float visibility = (_invisibilityLevel <= 0 ? 1 : 0);
        if(PlayerData.LOCAL_PLAYERDATA.playerTeam == this.PlayerData.playerTeam)
            visibility = (visibility > 0.5f ? visibility : 0.5f);
        UpdateSpriteVisibility(visibility);
    }
    /// <summary>
    /// Applies half alpha while isGhost is true, and only when that state changes.
    /// </summary>
    void UpdateGhost()
    {
        if(_ghostMemo && isGhost || !_ghostMemo && !isGhost)
            return;
        _ghostMemo = isGhost;

        float visibility = (!isGhost? 1 : 0.5f);
        UpdateSpriteVisibility(visibility);
    }

    /// <summary>
    /// Sets alpha per child sprite by object name: a ghost's shadow gets 0.5 * 0.75 = 0.375. The
    /// previous alpha is not kept.
    /// </summary>
    void UpdateSpriteVisibility(float visibility)
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach(SpriteRenderer sr in renderers)
        {
            float value = visibility;
            Color c = sr.color;
            if(sr.gameObject.name.ToLower().Equals("bulle"))
                value *= 0.9f;
            if (sr.gameObject.name.ToLower().Equals("ombre"))
                value *= 0.75f;
            if (sr.gameObject.name.ToLower().Equals("effetdash"))
                value *= 0.75f;
            if (sr.gameObject.name.ToLower().Equals("tetefireeffect"))
                value *= 0.5f;
            sr.color = new Color(c.r, c.g, c.b, value);
        }
    }
    /// <summary>
    /// The visibility and ghost states last applied to the sprites, used to skip repeated work.
    /// </summary>
    bool _invisbilityMemo;
    bool _ghostMemo;
    #endregion

    /// <summary>
    /// Shared count from RpcInvisibility and bush cover; above 0 means invisible.
    /// </summary>
    int _invisibilityLevel;
    public bool IsInvisible() { return _invisibilityLevel > 0; }

    /// <summary>
    /// Keeps bush cover from adding more than one level at a time.
    /// </summary>
    bool memoBushInvisibleState;
    /// <summary>
    /// -1 means not in a bush.
    /// </summary>
    [SyncVar]
    public int currentBushInvisibleId = -1;

    /// <summary>
    /// Cover is lost while shooting within the last 4 s and while burning. Viewed from itself or
    /// with no viewer, it holds. An enemy in the same bush sees through it, while teammates or
    /// enemies in another bush do not.
    /// </summary>
    public bool IsBushInvisible(Gladiator pointOfView)
    {
        if (currentBushInvisibleId < 0)
            return false;
        if (lastTimeShooting + 4 > Time.timeSinceLevelLoad)
            return false;
        if (isBurning)
            return false;
        if (pointOfView == null || pointOfView == this)
            return true;
        return (pointOfView.currentBushInvisibleId != currentBushInvisibleId) || pointOfView.PlayerData.playerTeam == PlayerData.playerTeam;
    }

    public void CheckBushVisibility()
    {
        // The viewer is the local player's gladiator, or null when it has none.
        Gladiator cGladiator = (PlayerData.LOCAL_PLAYERDATA != null && PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null);
        bool isBushInvisible = IsBushInvisible(cGladiator);
        if (memoBushInvisibleState != isBushInvisible)
        {
            if (isBushInvisible)
                _invisibilityLevel++;
            else
                _invisibilityLevel--;

            memoBushInvisibleState = isBushInvisible;
            UpdateVisibility();
        }
    }

    /// <summary>
    /// Tells the client whether to play the regeneration sound: true only on the first heal after
    /// the wait has ended.
    /// </summary>
    [Server]
    public void OnHeal()
    {
        bool regenActive = RegenTimer.IsDone();
        PlayerData.PlayerNetwork.RpcGladiatorRegenHeal(!isRegenerationSoundPlayed && regenActive);
        isRegenerationSoundPlayed = regenActive;
    }

    /// <summary>
    /// The count never drops below 0. In high quality, smoke appears when it crosses zero, but not
    /// in the first second after Awake.
    /// </summary>
    [ClientRpc]
    void RpcInvisibility(bool addInvisibleValue)
    {
        int prevValue = _invisibilityLevel;

        if (addInvisibleValue)
            _invisibilityLevel++;
        else
            _invisibilityLevel--;
        _invisibilityLevel = (_invisibilityLevel >= 0 ? _invisibilityLevel : 0);
        bool hideStateChange = (prevValue == 0 && _invisibilityLevel > 0) || (prevValue > 0 && _invisibilityLevel == 0);

        float currentTime = Time.timeSinceLevelLoad - initializationTime;
        if(GameOptions.IsGraphicHighQuality)
        {
            if (hideStateChange && currentTime > 1)
                Instantiate(GameData.SINGLETON.FumeeApparitionPrefab, transform.position.Duplicate() - Vector3.forward * 1, Quaternion.identity);
        }
        UpdateVisibility();
    }

    /// <summary>
    /// The remove flag goes straight to IgnoreCollision, so true turns collisions off between this
    /// gladiator and the other gladiators, on both the main and MovementCollision colliders.
    /// </summary>
    [ClientRpc]
    public void RpcIgnoreGladiatorCollision(bool remove)
    {
        GameObject[] gladiators = GameObject.FindGameObjectsWithTag("Gladiator");
        foreach (GameObject go in gladiators)
        {
            if (go == gameObject || go.GetComponent<Gladiator>() == null)
                continue;

            Physics2D.IgnoreCollision(GetComponent<Collider2D>(), go.GetComponent<Collider2D>(), remove);

            Physics2D.IgnoreCollision(transform.FindChild("MovementCollision").GetComponent<Collider2D>(), go.transform.FindChild("MovementCollision").GetComponent<Collider2D>(), remove);
        }
    }

}
