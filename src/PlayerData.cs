using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One per player on the "Player" object, human or bot: the lobby choices, the match state
/// (mode, score, respawn, skill offers) and the skills the player owns.
/// </summary>
[NetworkSettings(channel = 0)]
public class PlayerData : NetworkBehaviour
{
    public static PlayerData LOCAL_PLAYERDATA;

    // Seconds between a death and the next spawn.
    private const float RESPAWN_DELAY = 5f;

    #region Sync Variables from server to client
    // Lobby slot; -1 until the lobby data arrives.
    [SyncVar]
    public int playerId = -1;
    // Team and colour, 1 to 10.
    [SyncVar]
    public int playerTeam = 1;
    [SyncVar]
    public string playerName = string.Empty;
    [SyncVar]
    public int avatarId = (int)GladiatorAvatarEnum.ROLLO;
    [SyncVar]
    public int weaponId = (int)WeaponEnum.RIFLE;
    [SyncVar]
    public int specializationId = (int)SpecializationEnum.NONE;
    [SyncVar]
    public float score;
    [SyncVar]
    public int nbSkills;
    [SyncVar]
    private bool isPlayer = true;
    [SyncVar]
    private PlayerMode playerMode = PlayerMode.STARTING;
    [SyncVar]
    private Vector2 currentAim = Vector2.right;
    // Respawn countdown; below -9 while the round must end first; in FINISH the seconds left
    // before the lobby.
    [SyncVar]
    public float timeLeft;
    // Vector3.zero means no position chosen yet.
    [SyncVar]
    public Vector3 nextRespawnPosition;
    // The left offer upgrades a skill to its super value.
    [SyncVar]
    public bool nextSkillMasterMode;
    // Skill offers as "branch_skill", e.g. "1_3".
    [SyncVar]
    public string nextSkillContener1 = string.Empty;
    [SyncVar]
    public string nextSkillContener2 = string.Empty;
    #endregion

    public bool IsPlayer { get { return isPlayer; } }
    public PlayerMode PlayerMode { get { return playerMode; } set { playerMode = value; } }
    public Vector2 CurrentAim { get { return currentAim; } set { currentAim = value; } }

    public GladiatorAvatarEnum Avatar { get { return (GladiatorAvatarEnum)avatarId; } }
    public WeaponEnum Weapon { get { return (WeaponEnum)weaponId; } }
    public SpecializationEnum Specialization { get { return (SpecializationEnum)specializationId; } }

    public GameObject CurrentGladiator { get; set; }
    public PlayerNetwork PlayerNetwork { get; private set; }

    public GameTimer RespawnTime { get; private set; }
    public float LastTimePickupSkills { get; set; }

    // Per branch, skill index in the branch -> this player's own copy of the skill.
    public Dictionary<int, DTCModifierContainer>[] ChosenSkillsList { get; private set; }
    public Dictionary<int, DTCModifierContainer>[] UnchosenSkillsList { get; private set; }

    public int NextSkillBrancheId1 { get { return int.Parse(nextSkillContener1.Split('_')[0]); } }
    public int NextSkillId1 { get { return int.Parse(nextSkillContener1.Split('_')[1]); } }
    public int NextSkillBrancheId2 { get { return int.Parse(nextSkillContener2.Split('_')[0]); } }
    public int NextSkillId2 { get { return int.Parse(nextSkillContener2.Split('_')[1]); } }

    void Awake()
    {
        PlayerNetwork = GetComponent<PlayerNetwork>();
        RespawnTime = new GameTimer(RESPAWN_DELAY, false);
    }

    public override void OnStartLocalPlayer()
    {
        LOCAL_PLAYERDATA = this;
    }

    void OnDestroy()
    {
        if (LOCAL_PLAYERDATA == this)
            LOCAL_PLAYERDATA = null;
    }

    void Update()
    {
        if (!NetworkServer.active)
            return;

        if (GameState.INSTANCE != null && GameState.INSTANCE.State == GameStateEnum.FINISH)
        {
            S_GameManager manager = FindObjectOfType<S_GameManager>();
            timeLeft = (manager != null ? manager.EndGameTimer.GetTimeleft() : 0);
        }
        else
        {
            // A stopped countdown means the respawn waits for the round to end.
            timeLeft = (RespawnTime.IsPlaying() ? RespawnTime.GetTimeleft() : -10f);
        }
    }

    /// <summary>
    /// Server, at match start: clears the score and gives the player a fresh set of skills.
    /// </summary>
    public void Reset()
    {
        score = 0;
        nbSkills = 0;
        NetworknextSkillMasterMode = false;
        NetworknextSkillContener1 = string.Empty;
        NetworknextSkillContener2 = string.Empty;

        // Built on this player's own array, so the skill objects (and their state) are not shared.
        List<DTCModifierContainer>[] skills = new List<DTCModifierContainer>[GameData.SKILL_BRANCH_COUNT];
        GameData.SINGLETON.BuildSkills(skills);
        ChosenSkillsList = new Dictionary<int, DTCModifierContainer>[skills.Length];
        UnchosenSkillsList = new Dictionary<int, DTCModifierContainer>[skills.Length];
        for (int i = 0; i < skills.Length; i++)
        {
            ChosenSkillsList[i] = new Dictionary<int, DTCModifierContainer>();
            UnchosenSkillsList[i] = skills[i].Select((skill, id) => new KeyValuePair<int, DTCModifierContainer>(id, skill)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        ModifierSystem skillSystem = GetComponent<ModifierSystem>();
        if (skillSystem.Modifiers != null)
            skillSystem.RemoveAllModifier();
    }

    /// <summary>
    /// True once this player's lobby data has reached this client.
    /// </summary>
    public bool IsClientPlayerReady()
    {
        return playerId >= 0;
    }

    /// <summary>
    /// Server: fills a bot's data for a lobby slot; the slot's bot level sets its difficulty.
    /// </summary>
    public void ApplyBotConfiguration(int slot, int team)
    {
        isPlayer = false;
        playerId = slot;
        playerTeam = team;
        avatarId = Random.Range((int)GladiatorAvatarEnum.ROLLO, (int)GladiatorAvatarEnum.KAIKUROGO + 1);
        weaponId = GameState.INSTANCE.forcedWeapon > 0 ? GameState.INSTANCE.forcedWeapon : Random.Range(1, WeaponEnum_Extension.MaxWeaponEquipedId() + 1);
        specializationId = Random.Range((int)SpecializationEnum.NONE, (int)SpecializationEnum.UTILITAIRE + 1);
        playerName = Avatar.GetAvatar(playerTeam).Name + " (Bot)";

        GetComponent<AIRule>().LevelDifficulty = GameState.INSTANCE.GetSlotBotLevel(slot);
    }

    /// <summary>
    /// Server: credits the share given for a victim, scaled by the kill score setting (20 =
    /// 100 %); a teammate or oneself gives nothing. Returns what was added.
    /// </summary>
    public float AddScore(PlayerData victim, float given)
    {
        if (victim != null && victim.playerTeam == playerTeam)
            return 0;

        float added = Mathf.Round(given * GameState.INSTANCE.gladiatorScoreRatio / 20f);
        score += added;
        return added;
    }

    #region Network
    public Vector3 NetworknextRespawnPosition
    {
        get { return nextRespawnPosition; }
        set { SetSyncVar(value, ref nextRespawnPosition, 1U); }
    }
    public bool NetworknextSkillMasterMode
    {
        get { return nextSkillMasterMode; }
        set { SetSyncVar(value, ref nextSkillMasterMode, 2U); }
    }
    public string NetworknextSkillContener1
    {
        get { return nextSkillContener1; }
        set { SetSyncVar(value, ref nextSkillContener1, 4U); }
    }
    public string NetworknextSkillContener2
    {
        get { return nextSkillContener2; }
        set { SetSyncVar(value, ref nextSkillContener2, 8U); }
    }
    #endregion
}
