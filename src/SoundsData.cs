/*
 * Plays sound effects through a round-robin pool of child AudioSources under one static instance.
 * The public methods pick a clip from a menu code, a game sound code or weapon data, and halve the
 * volume outside active play. They then pass the clip to Play, which scales it by
 * soundMasterVolume and sets the source to 3D at a position or to 2D.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class SoundsData : MonoBehaviour {

    public static SoundsData INSTANCE;
    public float soundMasterVolume = 1f;
    private AudioSource[] sources;
    /// <summary>
    /// Index of the source used last; Play advances it before each use.
    /// </summary>
    private int nextSource;


    void Awake()
    {
        // Set in Awake so MusicData and others can use it from Start or Update; the pool holds
        // every AudioSource on this object and its children.
        INSTANCE = this;
        sources = GetComponentsInChildren<AudioSource>();
    }


    void Start()
    {
        // The saved volume is read in Start, so sounds played before then use the inspector value.
        soundMasterVolume = GameData.SINGLETON.CurrentSave.soundMasterVolume;
    }

    void Update() { }

    #region Code side sounds

    #region Menus

    public void PlayMenuSound(SoundsMenu_Enum code) {
        AudioClip clip = null;
        // Menu sounds are 2D at a base volume of 0.5, and hover is quartered to 0.125; a code with
        // no case or no assigned clip plays nothing.
        float volume = 0.5f;
        switch (code)
        {
            case SoundsMenu_Enum.OVER:
                {
                    clip = mouseOverSound;
                    volume *= .25f;
                    break;
                }
            case SoundsMenu_Enum.FORWARD:
                {
                    clip = forwardSound;
                    break;
                }
            case SoundsMenu_Enum.BACK:
                {
                    clip = backSound;
                    break;
                }
            case SoundsMenu_Enum.SWITCH:
                {
                    clip = switchSound;
                    break;
                }
        }

        if (clip != null)
        {
            Play(clip, null, volume, 1);
        }
    }

    #endregion

    #region General
    public void PlayClip(AudioClip clip, Vector3? position, float volume, float pitch) {
        float reducedVolume = 1f;

        // Only positional sounds are halved here, unlike in PlayBulletSound.
        if (position.HasValue && IsReducingGameVolume())
            reducedVolume *= .5f;

        Play(clip, position, volume * reducedVolume, pitch);
    }

    private void Play(AudioClip clip, Vector3? position, float volume, float pitch)
    {
        // With 8 sources, the first call uses source 1 and the ninth call reuses it, cutting off
        // what it was playing. With no sources, the modulo throws.
        nextSource = (nextSource + 1) % sources.Length;
        sources[nextSource].clip = clip;
        sources[nextSource].volume = volume * soundMasterVolume;
        sources[nextSource].pitch = pitch;
        // Non-positional sounds sit at the origin with spatialBlend 0, so they play in 2D whatever
        // the listener's distance.
        sources[nextSource].gameObject.transform.position = position.HasValue ? ((Vector3)position).Duplicate() : Vector3.zero;
        sources[nextSource].spatialBlend = position.HasValue ? 1 : 0;
        sources[nextSource].Play();
    }
    #endregion

    #region Weapon
    public void PlayBulletSound(WeaponGameData weaponGameData, Vector3? position, float volume, float pitch) {
        float reducedVolume = 1f;

        // This halving applies to every bullet sound, positional or not, and the final pitch is
        // the weapon's pitch times the given pitch.
        if (IsReducingGameVolume())
            reducedVolume *= .5f;

        if (weaponGameData == null)
            return;

        Play(weaponGameData.clip, position, volume * reducedVolume, weaponGameData.pitch * pitch);
    } 
    #endregion
    #endregion

    #region Game sounds

    /// <summary>
    /// Play sound with default pitch;
    /// </summary>
    public void PlayGameSound(SoundsGame_Enum soundType, Vector3? position = null, float volume = 1f)
    {
        PlayGameSound(soundType, position, volume, 1);
    }

    /// <summary>
    /// Maps a game sound code to its inspector clip and plays it at the given volume and pitch.
    /// </summary>
    public void PlayGameSound(SoundsGame_Enum soundType, Vector3? position, float volume, float pitch) {
        float reducedVolume = 1f;

        // For example, volume 1 at a position outside play with soundMasterVolume 0.8 plays at 1 ×
        // 0.5 × 0.8 = 0.4.
        if (position.HasValue && IsReducingGameVolume())
            reducedVolume *= .5f;

        AudioClip sound = null;

        switch(soundType) {
            case SoundsGame_Enum.GLADIATOR_ONDEAD:
                sound = gladiatorOndeadSound;
                break;
            case SoundsGame_Enum.GLADIATOR_ONKILL:
                sound = gladiatorOnkillSound;
                break;
            case SoundsGame_Enum.GLADIATOR_ONDASH:
                sound = gladiatorOnDash;
                break;
            #region Footstep
            case SoundsGame_Enum.GLADIATOR_FOOTSTEPLEFT:
                sound = gladiatorFootstepLeft;
                break;
            case SoundsGame_Enum.GLADIATOR_FOOTSTEPRIGHT:
                sound = gladiatorFootstepRight;
                break;
            #endregion
            #region Player feedback
            case SoundsGame_Enum.PLAYER_ONENEMYHIT:
                sound = playerOnEnemyHitSound;
                break;
            case SoundsGame_Enum.PLAYER_ONHURT:
                sound = playerOnHurtSound;
                break;
            case SoundsGame_Enum.PLAYER_ONNEARLYDEAD:
                sound = playerOnNearlyDeadSound;
                break;
            case SoundsGame_Enum.PLAYER_ONHEAL:
                sound = playerOnHealSound;
                break;
            case SoundsGame_Enum.PLAYER_ONRELOAD:
                sound = playerOnReloadSound;
                break;
            case SoundsGame_Enum.PLAYER_ONDASHRELOAD:
                sound = playerOnDashReloadSound;
                break;
            case SoundsGame_Enum.PLAYER_ONNODASH:
                sound = playerOnNoDashSound;
                break;
            case SoundsGame_Enum.PLAYER_ONNOSHOOT:
                sound = playerOnNoShootSound;
                break;
            case SoundsGame_Enum.PLAYER_BUSHINOUT:
                sound = playerBushInOutSound;
                break;
            case SoundsGame_Enum.PLAYER_OVERLOAD:
                sound = playerOnOverloadSound;
                break;
            #endregion
            #region Powerup
            case SoundsGame_Enum.POWERUP_GAIN:
                sound = powerupGainSound;
                break;
            case SoundsGame_Enum.POWERUP_LOST:
                sound = powerupLostSound;
                break;
            case SoundsGame_Enum.POWERUP_STEAL:
                sound = powerupStealSound;
                break;
            case SoundsGame_Enum.POWERUP_ULTIMATE:
                sound = powerupUltimateSound;
                break;
            #endregion
            #region Weapons
            case SoundsGame_Enum.WEAPONS_EXPLOSION:
                sound = weaponExplosionSound;
                break;
			#endregion
            default:
                break;
        }

        // Unmapped codes and unassigned clips leave sound null, and nothing plays.
        if (sound != null)
        {
            Play(sound, position, reducedVolume * volume, pitch);
        }

    }
    #endregion


    /// <summary>
    /// Returns true when there is no GameState, when the game is not PLAYING, or when the local
    /// player has no current gladiator.
    /// </summary>
    private Boolean IsReducingGameVolume() {
        // Permet de baisser le son dans certain conditions
        if (GameState.INSTANCE == null)
            return true;

        if (GameState.INSTANCE.State != GameStateEnum.PLAYING)
            return true;

        return PlayerData.LOCAL_PLAYERDATA.CurrentGladiator == null;
    }


    #region Sound clips

    #region Gladiateur
    /// <summary>
    /// Clips are assigned in the inspector; a clip left unassigned makes its code silent.
    /// </summary>
    [Header("Gladiateur")]
    public AudioClip gladiatorOndeadSound;
    public AudioClip gladiatorOnkillSound;
    public AudioClip gladiatorOnDash;

    public AudioClip gladiatorFootstepLeft;
    public AudioClip gladiatorFootstepRight;
    #endregion

    #region Player feedback
    [Header("Player Feedback")]
    public AudioClip playerOnNearlyDeadSound;   // On low hp
    public AudioClip playerOnHurtSound;
    public AudioClip playerOnEnemyHitSound;
    public AudioClip playerOnHealSound;
    public AudioClip playerOnReloadSound;
    public AudioClip playerOnDashReloadSound;
    public AudioClip playerOnNoDashSound;
    public AudioClip playerOnNoShootSound;
    public AudioClip playerBushInOutSound;
    public AudioClip playerOnOverloadSound;
    #endregion

    #region Menus
    [Header("Menu")]
    public AudioClip mouseOverSound;
    public AudioClip forwardSound;
    public AudioClip backSound;
    public AudioClip switchSound;
    #endregion

    #region Powerup
    [Header("Powerup")]
    public AudioClip powerupGainSound;
    public AudioClip powerupLostSound;
    public AudioClip powerupStealSound;
    public AudioClip powerupUltimateSound;
    #endregion


    #region Weapons
    [Header("Weapons")]
    public AudioClip weaponExplosionSound;
    #endregion

    #endregion
}
