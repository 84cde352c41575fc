/*
 * Keeps one persistent game object that owns the player's save, the tutorial state and the skill
 * catalogue, and provides prefab references and a few network lookups. Start enforces a single
 * instance, fills the static SKILL_LIST through BuildSkills, loads or creates the save and then
 * survives scene loads. Update copies audio and graphics settings into the save every frame, so
 * each later Save call, including the one made by UpdateScore, writes the current values. Two
 * coroutines query web endpoints, one for the external IP and one for the game version, each
 * guarded by its own loading flag against parallel runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;
using Open.Nat;
using UnityEngine.SceneManagement;

/// <summary>
/// The skill lambdas built in BuildSkills capture this instance to reach prefabs, so the object
/// must stay alive for as long as those skills can fire.
/// </summary>
public class GameData : MonoBehaviour {

    /// <summary>
    /// Number of skill branches; it sizes SKILL_LIST, and BuildSkills fills exactly indices 0 to 2.
    /// </summary>
    public static readonly int SKILL_BRANCH_COUNT = 3;
    /// <summary>
    /// Static array of skill lists, one per branch: attack at 0, defense at 1, utility at 2. Until
    /// BuildSkills runs, each slot is null.
    /// </summary>
    public static List<DTCModifierContainer>[] SKILL_LIST = new List<DTCModifierContainer>[SKILL_BRANCH_COUNT];

    /// <summary>
    /// Loaded from disk in Start, or created new when loading returns null, so it is non-null once
    /// Start has completed.
    /// </summary>
    public GameSave CurrentSave {get; private set; }
    public TutorialSystem TutorialSystem { get; private set; }

    /// <summary>
    /// Compared with the version string returned by the server, ignoring case and surrounding
    /// whitespace.
    /// </summary>
    [Header ("Game Version")]
    public string gameVersion = "Alpha 2";
    
    [Header ("Game references")]
    public IBulletComponent bulletPrefab;
    /// <summary>
    /// Shared by the Kamikaze death explosion and the Bomb dash explosion; each sets its own
    /// damage, delay and level on the spawned copy.
    /// </summary>
    public GameObject ExplosionOnDeathPrefab;
    /// <summary>
    /// Instantiated by the Totem skill when the player dashes.
    /// </summary>
    public GameObject TotemPrefab;
    public GameObject ExplosionPrefab;
    public GameObject RespawnPrefab;
    public GameObject PowerUpLootPrefab;
    public GameObject FloattingTextPrefab;
    public GameObject FumeeApparitionPrefab;
    public GameObject BurningEffectPrefab;

    [Header ("Game content")]
    public WeaponGameData[] weaponGameDatas;
    public PowerupGameData[] powerupGameDatas;
    public Sprite[] specialisationSprites;

    
    [Header ("Maps")]
	public string mapRepertory = "Maps";
	public string[] mapNames;

    [Header ("Other")]
    public Texture2D cursorMain;
    /// <summary>
    /// Cleared by ResetMultiplayer.
    /// </summary>
    public bool lockstepMode;

    /// <summary>
    /// Set by the first instance to run Start; any later instance sees it non-null and destroys
    /// itself.
    /// </summary>
    public static GameData SINGLETON;
    /// <summary>
    /// Static, so a resolved IP is kept for the whole process, and once non-null UpdateExternalIP
    /// never queries again.
    /// </summary>
    private static string _externalIP = null;
    /// <summary>
    /// True while the IP coroutine runs, so repeated polls do not start a second request.
    /// </summary>
    private bool _externalIPLoading;
    /// <summary>
    /// Blocks new version checks while set; it is cleared only on the one path that cannot show the
    /// popup.
    /// </summary>
    private bool _checkVersionLoading;

	void Start()
	{
		// The duplicate check must come first: a second copy created by reloading the scene is
		// destroyed before it can rebuild skills or overwrite the save.
		if (SINGLETON != null) {
			Destroy (this.gameObject);
			return;
		} 

        ResetCursor ();

        // BuildSkills runs before SINGLETON is assigned and replaces the lists in the static
        // array, so any lists built earlier are dropped.
        BuildSkills (SKILL_LIST);

        SINGLETON = this;
        this.CurrentSave = GameSaveSerializer.Load();
        if (CurrentSave == null)
        {
            CurrentSave = new GameSave();
        }

        // Quality level 1 is taken to mean high graphics quality; any other level sets low.
        GameOptions.SetGraphicQuality (QualitySettings.GetQualityLevel() == 1, true);

        this.TutorialSystem = new TutorialSystem ();
        // The saved tutorial level is cast to TutorialType, so the stored integer must match a
        // value of that enum.
        this.TutorialSystem.RemoveTutorialDone ((TutorialType) CurrentSave.tutorialLevel);
		
		// Called last, only by the instance that became SINGLETON, so only that object carries
		// over between scenes.
		DontDestroyOnLoad (this.gameObject);
	}

	public void ResetMultiplayer()
	{
        ResetCursor();

        // Leaves lockstep mode and destroys the current GameState object if one exists, so the
        // next match begins with a fresh state.
        lockstepMode = false;
        if (GameState.INSTANCE != null)
            Destroy (GameState.INSTANCE.gameObject);
    }

    public void Save()
	{
		// Writes the whole save, including the volume and graphics values that Update copies in
		// each frame.
		GameSaveSerializer.Save (this.CurrentSave);
	}

    public void ResetCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        // Hotspot (12, 4) is the pixel of cursorMain that points; ForceSoftware draws the cursor
        // in software rather than with the system cursor.
        Cursor.SetCursor(cursorMain, new Vector2(12f, 4f), CursorMode.ForceSoftware);
    }

	void Update()
	{
		// Runs every frame and requires SoundsData.INSTANCE and MusicData.INSTANCE to exist;
		// values are only copied into memory here and reach disk on the next Save.
		CurrentSave.soundMasterVolume = SoundsData.INSTANCE.soundMasterVolume;
		CurrentSave.musicMasterVolume = MusicData.INSTANCE.musicMasterVolume;
        CurrentSave.hiQualityGraphic = GameOptions.IsGraphicHighQuality;
	}

	public void UpdateScore(int score, bool isVictory)
	{
		// Keeps the larger value, e.g. hiScore 100 with score 120 becomes 120, while score 80
		// leaves it at 100.
		CurrentSave.hiScore  = CurrentSave.hiScore <= score ? score : CurrentSave.hiScore;
		CurrentSave.totalScore += score;
		// Adds one to the victory count only when isVictory is true; the save is written straight
		// after.
		CurrentSave.totalVictory += isVictory ? 1 : 0;
		Save ();
	}

    /// <summary>
    /// Meant to be polled: returns true once the IP is known, otherwise starts at most one
    /// coroutine and returns false until that coroutine stores a result.
    /// </summary>
    public bool UpdateExternalIP()
    {
        if (_externalIP != null)
            return true;
        if (_externalIPLoading)
            return false;

        _externalIPLoading = true;
        StartCoroutine(UpdateExternalIPCoroutine());
        return false;
    }

    /// <summary>
    /// Returns null until the coroutine has finished; after that it holds the fetched text or
    /// "localhost".
    /// </summary>
    public string GetExternalIP()
    {
        return _externalIP;
    }

    private IEnumerator UpdateExternalIPCoroutine()
    {
        // Up to four attempts are made here, because the loop runs while retries is 0, 1, 2 or 3.
        int retries = 0;
        bool success = false;
        string result = string.Empty;
        try
        {
            // Waits one frame before the first request, so the first request goes out on a later
            // frame rather than in the caller's frame.
            yield return new WaitForEndOfFrame();
            while (!success && retries <= 3)
            {
                using (UnityWebRequest uwr = new UnityWebRequest("http://ip.example/ip/get.php"))
                {
                    uwr.useHttpContinue = false;
                    uwr.downloadHandler = new DownloadHandlerBuffer();
                    yield return uwr.Send();

                    // A reply counts as valid only with HTTP 200, no transport error, at least
                    // five characters and at least one dot; anything else counts as a failed
                    // attempt.
                    if (uwr.isError || uwr.responseCode != 200 || uwr.downloadHandler.text.Length < 5 || uwr.downloadHandler.text.IndexOf(".") < 0)
                    {
                        retries++;
                        // On failure result holds the request's error text, which is used only for
                        // the log line.
                        result = uwr.error;
                        Debug.LogWarning("Retry IP check : " + result);
                    }
                    else
                    {
                        success = true;
                        result = uwr.downloadHandler.text;
                    }
                }
            }
            // _externalIP is null whenever this coroutine runs, so the concatenation stores just
            // the reply text, or "localhost" after all attempts fail.
            _externalIP += (success) ? result : "localhost";
        }
        finally
        {
            // The finally block clears the flag once the loop ends, on success or after the
            // retries, so a later call can start a new request if no IP was stored.
            _externalIPLoading = false;
        }
    }

    /// <summary>
    /// The flag is set before the coroutine starts, so calls made while a check is pending return
    /// at once.
    /// </summary>
    public void CheckGameVersion()
    {
        if (_checkVersionLoading)
            return;

        _checkVersionLoading = true;
        StartCoroutine(CheckVersionCoroutine());
    }

    private IEnumerator CheckVersionCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // Three attempts at most here, since the loop condition is retries below 3.
        int retries = 0;
        bool success = false;
        string result = string.Empty;
        while (!success && retries < 3)
        {
            using (UnityWebRequest uwr = new UnityWebRequest("http://versions.example/Version.php"))
            {
                uwr.useHttpContinue = false;
                uwr.downloadHandler = new DownloadHandlerBuffer();
                yield return uwr.Send();
                
                // The reply must contain a quote, a separator and a closing quote after it to be
                // parsed below; anything else counts as a failed attempt.
                if (uwr.isError || uwr.responseCode != 200 || uwr.downloadHandler.text.Length < 2 || uwr.downloadHandler.text.IndexOf("'") < 0 || uwr.downloadHandler.text.IndexOf("|") < 0 || uwr.downloadHandler.text.IndexOf("'", 1) < uwr.downloadHandler.text.IndexOf("|"))
                {
                    retries++;
                    result = uwr.error;
                    Debug.LogWarning("Retry Version check: " + result);
                }
                else
                {
                    success = true;
                    result = uwr.downloadHandler.text;
                }
            }
        }
        // After three failed attempts nothing is shown and the loading flag stays set.
        if (!success)
            yield break;

        // Analyse version retournée entre ''
        string content = result.Substring(1, result.IndexOf("'", 1) -1);
        // Parsing assumes the opening quote is the first character: for the reply 'V|L' the
        // closing quote sits at index 4, Substring(1, 3) gives V|L, and the split yields V as the
        // version and L as the link.
        string version = content.Split('|')[0];
        string link = content.Split('|')[1];

        // Matching versions end the coroutine silently; the loading flag stays set.
        if (version.ToLower().Trim() != gameVersion.ToLower().Trim())
        {
            yield return new WaitForEndOfFrame();
            // The popup is looked up by object name in the current scene, one frame later, and its
            // Panel/Message text gets the link appended in a light grey colour tag.
            GameObject go = GameObject.Find("ConnectionInterface");
            if (go != null)
            {
                ConnectionInterface intf = go.GetComponent<ConnectionInterface>();
                Text txt = intf.errorPopup.transform.FindChild("Panel").FindChild("Message").GetComponent<Text>();
                txt.text += "\n\n<color='#E6E6E6FF'>" + link + "</color>\n";
                intf.ShowPopupBackground (true);
                intf.Activate(intf.errorPopup);
            } 
            else
            {
                // Only when no ConnectionInterface exists is the flag cleared, letting a later
                // CheckGameVersion call try again.
                _checkVersionLoading = false;
            }
        }
    }
    
    /// <summary>
    /// Fills the three branches with containers built from a display name, a description, a sprite
    /// loaded from Resources and either stat modifiers or event handlers. Handlers read
    /// UseSuperValue to choose a stronger effect, and they use this instance's prefabs, so a
    /// missing sprite file only yields a null sprite while a missing prefab fails when the skill
    /// fires.
    /// </summary>
    public void BuildSkills(List<DTCModifierContainer>[] skillList)
    {        
        string folder = "Sprites/Contenu/Skills/";

        //1ère branche : Attaque
        skillList[0] = new List<DTCModifierContainer>()
        {
            new DTCModifierContainer("Power", "Bigger bullet\nMore damage", Resources.Load<Sprite>(folder + "att_puissance"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.BULLET_DAMAGE, BasicModifierStat_UpdateType.POURC, 0.25f, 0.5f),
                    new DTCModifierStat(ModifierStatType.BULLET_SIZE, BasicModifierStat_UpdateType.POURC, 0.25f, 0.5f)
                    )),
            new DTCModifierContainer("Fission", "Multiple bullets\n<color=red>More inaccuracy</color>", Resources.Load<Sprite>(folder + "att_fission"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.BULLET_COUNT, BasicModifierStat_UpdateType.ADD, 2, 4),
                    new DTCModifierStat(ModifierStatType.INACCURACY, BasicModifierStat_UpdateType.POURC, 1, 1)
                    )),
            new DTCModifierContainer("Explosion", "First shot explodes", Resources.Load<Sprite>(folder + "att_explosion"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_BULLET, (author, modifier, args) =>
                    {
                        // Bullet level rises only when the weapon's burn percentage is under
                        // 0.001, so only a shot fired with no heat built up explodes; super adds 2
                        // levels instead of 1.
                        WeaponHolder weapon = args.OptionalParameters["weapon"] as WeaponHolder;
                        if(weapon == null || weapon.CurrentBurnPourc >= 0.001)
                            return;
                        GameObject go = args.TargetGameObject;
                        if(go != null)
                            go.GetComponent<Bullet>().ExplosionLevel += modifier.UseSuperValue ? 2 : 1;
                    })
                })),
            new DTCModifierContainer("Ricochet", "Bouncing shot", Resources.Load<Sprite>(folder + "att_ricochet"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_BULLET, (author, modifier, args) =>
                    {
                        // Adds bounce levels to each new bullet: 1 normally, 2 with the super
                        // value.
                        GameObject go = args.TargetGameObject;
                        if(go != null)
                            go.GetComponent<Bullet>().BouncinessLevel += modifier.UseSuperValue ? 2 : 1;
                    })
                })),
            new DTCModifierContainer("Kamikaze", "Witness me!", Resources.Load<Sprite>(folder + "att_kamikaze"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_DEAD, (author, modifier, args) =>
                    {
                        // On death an explosion is spawned at the death position shifted one unit
                        // along negative z; damage is 75, or 150 with the super value, after a one
                        // second delay.
                        GameObject go = (GameObject) Instantiate (this.ExplosionOnDeathPrefab, ((Vector3)args.OptionalParameters["position"]) - Vector3.forward, Quaternion.identity);
                        go.GetComponent<ExplodeInTime>().Author = author.GetComponent<PlayerData>();
                        go.GetComponent<ExplodeInTime>().NetworkexplosionLevel = 1.5f;
                        go.GetComponent<ExplodeInTime>().delay = 1;
                        go.GetComponent<ExplodeInTime>().damage = ((modifier.UseSuperValue ? 2 : 1) * 75);
                        NetworkServer.Spawn(go);
                    })
                })),
            new DTCModifierContainer("Response", "Counter-attack on hurt", Resources.Load<Sprite>(folder + "att_riposte"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_VICTIM_HURT, (author, modifier, args) =>
                    {
                        // Vérification
                        if(author == null || author.GetComponent<Gladiator>() == null)
                            return;
            
                        // The counter-attack needs the hitting object to be a Bullet and a hurt
                        // target to aim at; hurt from anything else is ignored.
                        GameObject objectUsed = args.OptionalParameters["objectused"] as GameObject;
                        if(objectUsed == null || objectUsed.GetComponent<Bullet>() == null || args.TargetGameObject == null)
                            return;
            
                        Bullet bulletUsed = objectUsed.GetComponent<Bullet>();
                        // Compares player ids so a hit from the owner's own bullet never triggers
                        // a counter-attack.
                        if(bulletUsed.Author.GetComponent<PlayerData>().playerId == author.GetComponent<Gladiator>().PlayerData.playerId)
                            return;      

                        bool firstSpawn = false;            
                        Vector3 localPosition = objectUsed.transform.localPosition;
                        Quaternion localRotation = objectUsed.transform.rotation;
                        // A buffered bullet is reused when available; otherwise the hitting bullet
                        // is cloned at its position and rotation and its network part initialised,
                        // and firstSpawn records that it still has to be spawned.
                        Bullet bullet = Bullet.GetBufferedBullet();
                        if (bullet == null)
                        {
                            firstSpawn = true;
                            bullet = Instantiate(bulletUsed, localPosition, localRotation) as Bullet;
                            bullet.GetComponent<BulletNetwork>().InitNetwork();
                        }
                        // CleanNetwork runs for both reused and new bullets before any field is
                        // set.
                        bullet.GetComponent<BulletNetwork>().CleanNetwork();

                        bullet.Author = author.GetComponent<Gladiator>().PlayerData.gameObject;
                        // Aims from the owner toward the hurt target, normalised to a unit
                        // direction.
                        bullet.Direction = (args.TargetGameObject.transform.position - author.transform.position).normalized;
                        // Half the hitting bullet's power, times 1.5 with the super value: 40
                        // becomes 20, or 30.
                        bullet.DamagePower = (bulletUsed.DamagePower / 2 * (modifier.UseSuperValue ? 1.5f : 1));
                        bullet.Speed *= (modifier.UseSuperValue ? 1.5f : 1);
                        // Ignoring the collision with the owner keeps the counter bullet from
                        // hitting the player who fired it.
                        Physics2D.IgnoreCollision(bullet.GetComponent<Collider2D>(), author.GetComponent<Collider2D>(), true);
                        
                        // NetworkServer.Spawn runs only for a newly instantiated bullet, while
                        // RpcReset then moves every counter bullet to the hit position.
                        if(firstSpawn)
                            NetworkServer.Spawn(bullet.gameObject);
                        bullet.GetComponent<BulletNetwork>().RpcReset(localPosition);
                        
                    })
                })),
            new DTCModifierContainer("Kick", "More dash damage", Resources.Load<Sprite>(folder + "att_trancher"),
                new DTCModifierStat(ModifierStatType.DASH_DAMAGE, BasicModifierStat_UpdateType.POURC, 0.5f, 1f)),
            new DTCModifierContainer("Bomb", "On dash, spawn a bomb", Resources.Load<Sprite>(folder + "att_bomb"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_DASH, (author, modifier, args) =>
                    {
                        // Each dash drops a bomb at the player's position with fixed 62.5 damage
                        // and a half second delay; the super value only raises the explosion level
                        // from 0.5 to 1.
                        GameObject go = (GameObject) Instantiate (this.ExplosionOnDeathPrefab, author.transform.position - Vector3.forward, Quaternion.identity);
                        go.GetComponent<ExplodeInTime>().Author = author.GetComponent<Gladiator>().PlayerData;
                        go.GetComponent<ExplodeInTime>().NetworkisMine = true;
                        go.GetComponent<ExplodeInTime>().NetworkexplosionLevel = (modifier.UseSuperValue ? 1 : 0.5f);
                        go.GetComponent<ExplodeInTime>().delay = 0.5f;
                        go.GetComponent<ExplodeInTime>().damage = 62.5f;
                        NetworkServer.Spawn(go);
                    })
                })),
            new DTCModifierContainer("Warm blood", "Can shoot on overheating\nbut at <color=red>slower rate</color>\nand with <color=red>inaccuracy</color>", Resources.Load<Sprite>(folder + "att_warmblood"),
                new Skill_WarmBlood(string.Empty, string.Empty)),
            new DTCModifierContainer("Action!", "On shield, shoot faster", Resources.Load<Sprite>(folder + "att_action"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_UPDATE, (author, modifier, args) =>
                    {
                        // Runs on every update; nothing happens unless the author is a Gladiator
                        // currently invincible.
                        Gladiator thisGladiator = author.GetComponent<Gladiator>();
                        if(thisGladiator == null)
                            return;

                        bool isSuper = modifier.UseSuperValue;
                        bool invincible = thisGladiator.isInvincible;

                        if(invincible)
                        {
                            // The buff duration comes from the dash invincibility time after skill
                            // modifiers, times the fire penalty ratio, divided by 1.5.
                            float inviTemp = thisGladiator.SkillSystem.UpdateValue(ModifierStatType.DASH_INVINCIBILITY, thisGladiator.jumpDuration * thisGladiator.jumpInvincibilityRatio);
                            float tempTime= inviTemp * thisGladiator.jumpFirePenaltyRatio / 1.5f;
                            // The BULLET_DELAY change is negative: -0.5 normally, -1 with the
                            // super value.
                            float ratio = (isSuper ? 1 : 0.5f);

                            // Looked up by name so that while invincible the buff is refreshed by
                            // resetting its start time instead of stacking a second copy each
                            // frame.
                            SkillStat_Temporary buffEffect = args.AuthorModifierSystem.GetModifierByName("FasterShoot") as SkillStat_Temporary;
                            if(buffEffect == null) {
                                args.AuthorModifierSystem.AddModifier(
                                    new SkillStat_Temporary("FasterShoot", ModifierStatType.BULLET_DELAY, -ratio, tempTime));
                            } else {
                                buffEffect.TimeStarted = Time.realtimeSinceStartup;
                            }
                        }
                    })
                }))
        };
        
        skillList[1] = new List<DTCModifierContainer>()
        {
            new DTCModifierContainer("Resistance", "Better resistance\n<color=red>Slower</color>", Resources.Load<Sprite>(folder + "def_resistance"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{},
                    new DTCModifierStat(ModifierStatType.MOVEMENT_SPEED, BasicModifierStat_UpdateType.POURC, -0.25f, -0.25f),
                    new DTCModifierStat(ModifierStatType.ENDURANCE, BasicModifierStat_UpdateType.POURC, 0.75f, 1.25f))),
            new DTCModifierContainer("Recovery", "Less delay\nbefore HP regeneration", Resources.Load<Sprite>(folder + "def_recuperation"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.REGENERATION_DELAY, BasicModifierStat_UpdateType.POURC, -0.5f, -1f))),
            new DTCModifierContainer("Dwarf", "Small thing", Resources.Load<Sprite>(folder + "def_nain"), 
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new Skill_Size(-0.5f, -1)
                })),
            new DTCModifierContainer("Vampirism", "Heal on hit", Resources.Load<Sprite>(folder + "def_vampirisme"), 
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_ATTACKER_HIT, (author, modifier, args) =>
                    {
                        // The hit event must provide damage_done as a boxed float; the author
                        // heals half of it, or all of it with the super value, e.g. 40 damage
                        // heals 20 or 40.
                        float damage = (float) args.OptionalParameters["damage_done"];
                        Health health = author.GetComponent<Health>();
               
                        bool isSuper = modifier.UseSuperValue;
                        float gainRatio = (isSuper ? 1 : 0.5f);
                        health.Heal(author, damage * gainRatio);
                    })
                })),
            new DTCModifierContainer("Last Word", "Survive one second before dying", Resources.Load<Sprite>(folder + "def_derniermot"), 
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.BEFORE_DYING, (author, modifier, args) =>
                    {
                        // Invincibility before death lasts 1 second, or 2 with the super value.
                        bool isSuper = modifier.UseSuperValue;
                        float bonusTime = (isSuper ? 2 : 1);
                
                        float defaultTimeSecond = 1;
                        float currentTimeSecond = defaultTimeSecond * bonusTime;
                        
                        IModifier inviAndDeadModifier = new SkillTemp_InvincibleAndDead(string.Empty, string.Empty, currentTimeSecond);
                        args.AuthorModifierSystem.AddModifier(inviAndDeadModifier);
                        
                        // Both penalties last ten times that window, 10 or 20 seconds: movement
                        // speed -0.5 and dash delay +0.5.
                        args.AuthorModifierSystem.AddModifier(new SkillStat_Temporary("InviDeadPena1", ModifierStatType.MOVEMENT_SPEED, -0.5f, currentTimeSecond * 10));
                        args.AuthorModifierSystem.AddModifier(new SkillStat_Temporary("InviDeadPena2", ModifierStatType.DASH_DELAY, 0.5f, currentTimeSecond * 10));
                        
                        // Switches every child sprite named "bulle", matched case-insensitively,
                        // to the text shader.
                        Shader textShader = Shader.Find("GUI/Text Shader");
                        SpriteRenderer[] srs = author.GetComponentsInChildren<SpriteRenderer>();
                        foreach(SpriteRenderer sr in srs) {
                            if(sr.gameObject.name.ToLower().Equals("bulle")) {
                                sr.material.shader = textShader; 
                            }
                        }
                    })
                })),
            new DTCModifierContainer("Shield", "Block first shot\n<color=red>Slower HP regen. rate</color>", Resources.Load<Sprite>(folder + "def_bouclier"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{new Skill_Shield (string.Empty, string.Empty)},
                    new DTCModifierStat(ModifierStatType.REGENERATION_GAIN, BasicModifierStat_UpdateType.POURC, -1.5f, -1.5f))),
            new DTCModifierContainer("Totem", "On dash, spawn a totem\nthat protects you", Resources.Load<Sprite>(folder + "def_totem"),
                new ModifierList(string.Empty, string.Empty, new ModifierEvent[]{
                    new DTCModifierEvent(ModifierEventType.ON_DASH, (author, modifier, args) =>
                    {
                        // Goes through every totem in the scene: a totem of this gladiator with
                        // its author near blocks a new one, and one whose author is away is
                        // destroyed; the loop keeps going after a block, so far totems are still
                        // removed.
                        Gladiator gl = author.GetComponent<Gladiator>();
                        var totems = GameObject.FindObjectsOfType<Totem>();
                        bool makeTotem = true;

                        foreach (var totem in totems) {
                            if (totem.Author == gl) {
                                if (totem.IsAuthorNear()) {
                                    makeTotem = false;
                                }
                                else {
                                    totem.OnDead();
                                }
                            }
                        }            
                        if (!makeTotem) return;

                        // Placed 0.45 units behind the current direction, raised 0.01 along z;
                        // power is 1, or 2 with the super value.
                        GameObject go = (GameObject) Instantiate (this.TotemPrefab, gl.transform.position + (Vector3.forward * 0.01f) + -gl.CurrentDirection * 0.45f, TotemPrefab.transform.rotation);
                        go.GetComponent<Totem>().Author = gl;
                        go.GetComponent<Totem>().power = (modifier.UseSuperValue ? 2 : 1);
                        go.GetComponent<Totem>().NetworkidAuthor = gl.IdPlayer;
                        NetworkServer.Spawn(go);
                    })
                })),
            new DTCModifierContainer("Insurance", "Don't kill yourself", Resources.Load<Sprite>(folder + "def_insurance"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.ASSURANCE, BasicModifierStat_UpdateType.MULT, -0.25f, -0.5f))),
            new DTCModifierContainer("Iron Back", "More back resistance", Resources.Load<Sprite>(folder + "def_ironback"),
                new DTCModifierStatOnCondition(ModifierStatType.ENDURANCE, BasicModifierStat_UpdateType.POURC, 1, 2, (author, args) => {
                    // Applies the extra endurance only when the hitting object is behind or beside
                    // the aim.
                    Gladiator glad = author.GetComponent<Gladiator>();
                    if(glad == null)
                        return false;
                    GameObject objectUsed = args.OptionalParameters["objectused"] as GameObject;
                    if(objectUsed == null)
                        return false;

                    Vector2 theirPos = objectUsed.transform.position.ToVector2();
                    Vector2 myPos = glad.transform.position.ToVector2();
                    Vector2 directionToHit = (theirPos - myPos).normalized;
                    Vector2 currentDirection = (glad.PlayerData.CurrentAim);

                    // A dot product at or below zero means the hit comes from the side or behind:
                    // aim (1,0) with a hit from (-1,0) gives -1, and one from (0,1) gives 0; both
                    // count.
                    return Vector2.Dot(directionToHit, currentDirection) <= 0;
                })),
            new DTCModifierContainer("Optimistic", "The lower your health\nthe longer your shield will be", Resources.Load<Sprite>(folder + "def_optimistic"),
                new Skill_LongerShield(string.Empty, string.Empty))
        };
        
        skillList[2] = new List<DTCModifierContainer>()
        {
            new DTCModifierContainer("Celerity", "Gotta go fast!", Resources.Load<Sprite>(folder + "util_celerite"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.MOVEMENT_SPEED, BasicModifierStat_UpdateType.POURC, 0.25f, 0.5f),
                    new DTCModifierStat(ModifierStatType.DASH_DELAY, BasicModifierStat_UpdateType.POURC, -0.25f, -0.5f)
                    )),
            new DTCModifierContainer("Acrobatic", "Dash more efficient", Resources.Load<Sprite>(folder + "util_acrobatie"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.DASH_FORCE, BasicModifierStat_UpdateType.POURC, 0.25f, 0.5f),
                    new DTCModifierStat(ModifierStatType.DASH_INVINCIBILITY, BasicModifierStat_UpdateType.POURC, 0.25f, 0.5f)
                    )),
            new DTCModifierContainer("Rest", "Longer spawn shield", Resources.Load<Sprite>(folder + "util_repos"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.RESPAWN_INVINCIBILITY, BasicModifierStat_UpdateType.POURC, 2, 4))),
            new DTCModifierContainer("Overload", "Less weapon overheat", Resources.Load<Sprite>(folder + "util_surcharger"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.BULLET_BURN, BasicModifierStat_UpdateType.POURC, -0.5f, -1f))),
            new DTCModifierContainer("Inconspicuous", "Become invisible on inaction\nbut you remain <color=red>noisy</color>", Resources.Load<Sprite>(folder + "util_discret"),
                new Skill_Invisibility()),
            new DTCModifierContainer("Cold feet", "As cold as\nyour ex's heart.", Resources.Load<Sprite>(folder + "util_piedfroid"),
                new Skill_IcePath(string.Empty, string.Empty)),
            new DTCModifierContainer("Accuracy", "Better accuracy\n(No kidding)", Resources.Load<Sprite>(folder + "util_precision"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.INACCURACY, BasicModifierStat_UpdateType.POURC, -0.5f, -1f),
                    new DTCModifierStat(ModifierStatType.MULTIPLE_BULLET_INACCURACY, BasicModifierStat_UpdateType.POURC, -0.5f, -1f)
                    )),
            new DTCModifierContainer("Plan B", "On low life,\nDash regenerate faster", Resources.Load<Sprite>(folder + "util_BPlan"),
                new DTCModifierStatOnCondition(ModifierStatType.DASH_DELAY, BasicModifierStat_UpdateType.POURC, -1f, -2f, (author, args) => {
                    // Dash delay drops only while current health divided by maximum is at most one
                    // half; without a Gladiator the condition is false.
                    Gladiator glad = author.GetComponent<Gladiator>();
                    if(glad == null)
                        return false;
                    return glad.GetComponent<Health>().current / glad.GetComponent<Health>().maximum <= 0.5f;
                }
                )), 
            new DTCModifierContainer("Stingy", "Never lose\nyour last unfinished powerup", Resources.Load<Sprite>(folder + "util_stingy"),
                new Skill_Ingenious(string.Empty, string.Empty)),
            new DTCModifierContainer("Unstable", "One more dash\n<color=red>Slower dash regen.</color>", Resources.Load<Sprite>(folder + "util_unstable"),
                new ModifierList(string.Empty, string.Empty, null,
                    new DTCModifierStat(ModifierStatType.DASH_MAXIMUM, BasicModifierStat_UpdateType.ADD, 1, 1),
                    new DTCModifierStat(ModifierStatType.DASH_DELAY, BasicModifierStat_UpdateType.POURC, 0.5f, 0f))),            
        };      
    }

    void OnEnable()  
    {
        // Subscribes on every enable; OnDisable unsubscribes, so re-enabling or a destroyed
        // duplicate leaves no extra handler.
        SceneManager.sceneLoaded += OnNewLevel;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnNewLevel;
    }

    /// <summary>
    /// Runs after every scene load via the sceneLoaded subscription, reapplying camera effects to
    /// the new Camera.main and refreshing lights.
    /// </summary>
    public void OnNewLevel(Scene scene, LoadSceneMode mode)
    {
        GameOptions.UpdateCameraEffect(Camera.main);
        GameOptions.UpdateLights(true);
    }
}
