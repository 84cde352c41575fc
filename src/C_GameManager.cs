/*
 * Runs the client-side view of a match by reading the local PlayerData and the shared GameState
 * every frame in Update. It turns those values into HUD digits, camera targets, image-effect
 * strengths, cursor choice, music changes and screen popups. Longer sequences run as coroutines:
 * the death screen, end screen, warm-up camera glide and countdown, tutorial modal and skill list
 * slide. Their IEnumerator handles or phase counters are kept in fields so Update starts each one
 * only once and can stop or restart it. Update does nothing until PlayerData.LOCAL_PLAYERDATA
 * exists, and other objects call AddSkillSprite, SetKillEffect, MenuPopup and Disconnect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class C_GameManager : MonoBehaviour {

    // ATTRIBUTES

    public string uiTileset = string.Empty;
    /// <summary>
    /// Static, so the sprites loaded from uiTileset are shared by every instance; they are loaded
    /// on the first Update that runs with local player data while the field is still null.
    /// </summary>
    public static Sprite[] loadedUISprites;

    /// <summary>
    /// Camera controller whose target, direction, velocity and lerp flag Update rewrites every
    /// frame; its image-effect components are also tuned each frame.
    /// </summary>
    public CameraPlayer cam;
    /// <summary>
    /// Guards the single StopTransition call made when the game first leaves the CREATING state.
    /// </summary>
    private bool transitionIsClosed = false;

    [Header("Player Interface")]
    public GameObject playerInterface;
    public GameObject ennemyHP;
    public GameObject InviBorder;
    public GameObject SecondaryWeapon;
    public GameObject TimeLeft;
    public Text LastSeconds;

    [Header("Dead Screen")]
    public GameObject deadScreen;
    public GameObject deadText;
    public GameObject skillPopup;
	public GameObject waitingPopup;
    public GameObject spectatingText;
	
    /// <summary>
    /// Handle of the running DeadScreen coroutine, kept so it can be stopped when the player leaves
    /// the dead modes or the end screen opens.
    /// </summary>
    private IEnumerator deadScreenRoutine = null;
   
    [Header("End Screen")]
    public GameObject endScreen;
    public GameObject timeUp;
    public GameObject scorePopup;
    public Text endText;
    public AudioClip loseSound;
    public AudioClip winSound;

    [Header("Menu Screen")]
    public GameObject menuScreen;

    [Header("Skill frame & List")]
    public Sprite[] skillFrames;
    public GameObject skillList;
    public GameObject skillListElement;
    /// <summary>
    /// Set true on every PLAYING-state frame where the local player is not in PlayerMode.PLAYING.
    /// The next frame back in PLAYING starts ShowSkillList once and clears it, and ShowSkillList
    /// quits if it turns true again.
    /// </summary>
    private bool skillListShowReady = false;

    public Sprite frame;
    public Sprite masterFrame;

    [Header("Cursor & others")]
    public Texture2D cursorCrosshair;
    public Texture2D cursorSuperCrosshair;
    public Texture2D cursorOverloadCrosshair;

    public GameObject pingText;
    /// <summary>
    /// Last packet-lost counter seen; a change restarts the fade of the "!" ping icon from
    /// packetLostTime.
    /// </summary>
    private int currentPacketLostNumber = 0;
    private float packetLostTime = 0f;

    public float dashCameraPower = 10f;
    public float DashEffectPower = 2f;

    /// <summary>
    /// Which cursor was last applied (0 system, 1 crosshair, 2 secondary-weapon crosshair, 3
    /// overload crosshair), so Cursor.SetCursor runs only when the choice changes, not every frame.
    /// </summary>
    private int cursorId = -1;

    /// <summary>
    /// 0 = no dead screen, 1 = DeadScreen coroutine running, 2 = dead text shown and waiting or
    /// spectating views may show, 3 = waiting popup slid in or skill popup shown.
    /// </summary>
    private int deadScreenPhase = 0;
    /// <summary>
    /// 0 before the match ends, 1 while EndScreen runs, 2 once its animations finish; Update only
    /// tells 0 apart from the others.
    /// </summary>
    private int endScreenPhase = 0;

    [Header("Start Animation")]
    public Text startTimer;

    private int startAnimationMode = 0; // 0: Init, 1: StartTimer, 2: GameStarted

    [Header("Tutorial")]
    public GameObject ModalTutorial;
    /// <summary>
    /// Non-null while a tutorial modal is running; ShowTutorial clears it at its end so Update can
    /// start the next one.
    /// </summary>
    private IEnumerator tutorialRoutine = null;

    [Header("Invisibility camera")]
    public float invisibilityEffectSaturation = 0.5f;
    public float invisibilityEffectBorder = 0.25f;
    public float invisibilityEffectRate = 4f;
    /// <summary>
    /// 1 means no invisibility effect and 0 the full effect. It moves toward 0 at
    /// invisibilityEffectRate per second while the gladiator is invisible, so at rate 4 a full fade
    /// takes a quarter second.
    /// </summary>
    private float invisibilityEffectCurrent = 1f;

    [Header("Kill camera")]
    public float killEffectSaturation = 0.25f;
    public float killEffectBorder = 0.125f;
    public float killEffectRate = 4f;
    /// <summary>
    /// Progress of the kill flash: SetKillEffect sets it to 0 and Update raises it back to 1, where
    /// the flash adds nothing.
    /// </summary>
    private float killEffectT = 1f;

    /// <summary>
    /// Music speed-up stage: 0 none, 1 after the 60-second cue, 2 after the 20-second cue. It only
    /// moves forward within this object's life.
    /// </summary>
    private float fastingMusicMod = 0f;

    /// <summary>
    /// Lets the forced garbage collection run only once, on the first frame that has local player
    /// data.
    /// </summary>
    public bool isGcDone = false;

    /// <summary>
    /// Time of the last suicide request, or the current time while no request is due; this spaces
    /// requests one second apart.
    /// </summary>
    private float suicideCheckTimer = 0f;

    void Awake() {
        
    }

	// Use this for initialization
	void Start () {
        // Takes the current packet-lost counter as baseline so a loss from before this scene does
        // not light the warning icon; packetLostTime 0 keeps the icon faded at start.
        currentPacketLostNumber = NetworkingTools.GetLastPacketLostNumber();
        packetLostTime = 0f;
	}
	
	// Update is called once per frame
	void Update () {
        // Null until the local player object has spawned; every per-frame step below needs it.
        PlayerData LocalData = PlayerData.LOCAL_PLAYERDATA;
        if (LocalData == null) // WAIT UNTIL LOCAL DATA EXISTS
            return;

        if (!isGcDone) {
            System.GC.Collect();
            isGcDone = true;
        }

        if (loadedUISprites == null)
            loadedUISprites = Resources.LoadAll<Sprite>(uiTileset);

        int ping = NetworkingTools.GetPing();
        Color[] pingColors = { new Color(0.64705884f, 0.6313726f, 0.56078434f, 0.9f), new Color(0.9019607843137f, 0.50196078431f, 0.09803921568f, 0.9f), new Color(1f, 0f, 0f, 0.9f) };
        Color activePingColor = Color.white;
        // Colour bands: below 100 ms uses the first colour, 100 to 199 the second, 200 and above
        // the third. For example, a ping of 57 shows a blank hundreds digit, then 5 and 7 in the
        // first colour.
        if (ping < 100)
            activePingColor = pingColors[0];
        else if (ping < 200)
            activePingColor = pingColors[1];
        else
            activePingColor = pingColors[2];
        // Each ping digit is hidden (-1) when the ping is too small to need it. Pings of 1000 or
        // more give a hundreds value above 9.
        pingText.transform.FindChild("100").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = ping < 100 ? -1 : ping/100;
        pingText.transform.FindChild("10").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = ping < 10 ? -1 : (ping / 10) % 10;
        pingText.transform.FindChild("1").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = ping <= 0 ? -1 : ping % 10;
        pingText.transform.FindChild("100").GetComponent<Image>().color = activePingColor;
        pingText.transform.FindChild("10").GetComponent<Image>().color = activePingColor;
        pingText.transform.FindChild("1").GetComponent<Image>().color = activePingColor;

        int lastPacketLostNumber = NetworkingTools.GetLastPacketLostNumber();
        // A new packet-lost number restarts the warning fade from now.
        if (lastPacketLostNumber != currentPacketLostNumber) {
            currentPacketLostNumber = lastPacketLostNumber;
            packetLostTime = Time.realtimeSinceStartup;
        }
        float packetLostDiff = Time.realtimeSinceStartup - packetLostTime;
        float packetLostInvT = packetLostDiff / 2f;
        // Elapsed seconds since the last loss, capped at 1. The "!" alpha therefore goes from 1 to
        // 0 along a smooth step over one second after each loss and stays 0 afterwards.
        packetLostInvT = packetLostDiff <= 1f ? packetLostDiff : 1f;
        pingText.transform.FindChild("!").GetComponent<Image>().color = new Color(1f, 0f, 0f, Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0f, 1f, packetLostInvT)));

        // Game State : CREATING = All player must be ready, PLAYING = Game Start, Ending = Game AlltheTimesUp
        if (GameState.INSTANCE.State == GameStateEnum.CREATING) {
            GameObject[] Players = GameObject.FindGameObjectsWithTag("Player");
            // Marks this client ready on the local player's connection to the server if the client
            // scene is not ready yet; this is retried each frame until it is.
            if (!ClientScene.ready)
                ClientScene.Ready(PlayerData.LOCAL_PLAYERDATA.PlayerNetwork.connectionToServer);

            // True only when every Player-tagged object reports its client ready. With no such
            // objects the count 0 equals the length 0, so it is also true. The result is sent each
            // frame through the local player's network component.
            bool readyState = Players.Where((GameObject p) => { return p.GetComponent<PlayerData>().IsClientPlayerReady(); }).Count() == Players.Length;
            PlayerData.LOCAL_PLAYERDATA.PlayerNetwork.SetPlayerReady(readyState);
        } else if (!transitionIsClosed) {
            // The scene transition is closed once, on the first frame that is no longer CREATING.
            transitionIsClosed = true;
            SceneTransition.Instance.StopTransition(1f);
        }

        // Null while the local player has no current gladiator, for example between death and
        // respawn.
        Gladiator gladiator = (LocalData.CurrentGladiator != null ? LocalData.CurrentGladiator.GetComponent<Gladiator>() : null);

        // While the match is playing and the local player is in PLAYING mode without a gladiator,
        // this sets the suicide flag once per second. Any other frame pushes the timer to now, so
        // the first request comes one second after this situation starts.
        if (GameState.INSTANCE.State == GameStateEnum.PLAYING && LocalData.PlayerMode == PlayerMode.PLAYING && gladiator == null) {
            if (suicideCheckTimer + 1f < Time.time) {
                PlayerData.LOCAL_PLAYERDATA.PlayerNetwork.suicide = true;
                suicideCheckTimer = Time.time;
            }
        } else suicideCheckTimer = Time.time;

        // GAME START
        if (gladiator != null) {
            // CAMERA - SYNCHRONISATION SERVEUR - FOLLOW
            Camera.main.GetComponent<CameraPlayer>().velocityPower = 0.125f * (gladiator.GetComponent<Gladiator>().IsCurrentlyDashing ? DashEffectPower : 1f);
            // The camera snaps straight onto the gladiator only when it had no target and the
            // start animation is over, as after a respawn; during warm-up (mode below 2) the glide
            // coroutine keeps control. The velocity power set just above is 0.125, doubled to 0.25
            // while dashing with DashEffectPower 2.
            bool lerpToCameraNext = cam.target == null && startAnimationMode >= 2;
            cam.lerpToCamera = false;
            cam.target = gladiator.gameObject;
            cam.CurrentDirection = gladiator.GetComponent<MovementMotor2DOrtho>().CurrentDirection;
            // Movement speed plus the force simulation's applied force scaled by dashCameraPower
            // (10 by default), so knockbacks and dashes push the camera's lead harder than
            // walking.
            cam.CurrentVelocity = gladiator.GetComponent<MovementMotor2DOrtho>().CurrentSpeed + (gladiator.GetComponent<Force2DSimulation>().CurrentAppliedForce * dashCameraPower);
            if (lerpToCameraNext)
                cam.ForceCameraOnTarget();

            // START ANIMATION - TIMER SET
            if (startAnimationMode == 1) {
                startAnimationMode = 2;
                MusicData.INSTANCE.Restart(true);
            }
            // END START ANIMATION

            float faceOutDir = gladiator.IsInvisible() && GameOptions.IsGraphicHighQuality ? -1 : 1;
            invisibilityEffectCurrent += faceOutDir * invisibilityEffectRate * Time.deltaTime;
            // Clamped to [0,1]. At 0, saturation is invisibilityEffectSaturation (0.5) and the
            // vignette is invisibilityEffectBorder (0.25); at 1, saturation is 1 and the vignette
            // 0.
            invisibilityEffectCurrent = invisibilityEffectCurrent > 1f ? 1f : (invisibilityEffectCurrent < 0f ? 0f : invisibilityEffectCurrent);
            cam.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().saturation = Mathf.Lerp(invisibilityEffectSaturation, 1f, Mathf.SmoothStep(0f, 1f, invisibilityEffectCurrent));
            cam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = Mathf.Lerp(invisibilityEffectBorder, 0f, Mathf.SmoothStep(0f, 1f, invisibilityEffectCurrent));
        } else {
            // Without a gladiator the effects are reset to neutral before the kill flash is added
            // below.
            cam.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().saturation = 1f;
            cam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = 0f;
        }

        killEffectT += killEffectRate * Time.deltaTime;
        // Capped at 1; on low quality it is forced to 1 so the flash adds nothing.
        killEffectT = (GameOptions.IsGraphicHighQuality) ? (killEffectT <= 1f ? killEffectT : 1f) : 1f;
        // The kill effect is added on top of the values set above, so it has to run after them
        // each frame. With killEffectT = 0, saturation rises by 0.25 and the vignette by 0.125.
        cam.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().saturation += Mathf.Lerp(killEffectSaturation, 0f, Mathf.SmoothStep(0f, 1f, killEffectT));
        cam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity += Mathf.Lerp(killEffectBorder, 0f, Mathf.SmoothStep(0f, 1f, killEffectT));

        // Crosshair cursors are used only while the player is in PLAYING mode and the menu is
        // closed. The checks go overload first, then secondary weapon, then plain, and each change
        // confines the cursor to the window.
        if (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING && !menuScreen.activeSelf) { 
            if (gladiator != null && gladiator.weaponIsBurning) {
                if (cursorId != 3) {
                    cursorId = 3;
                    Cursor.lockState = CursorLockMode.Confined;
                    Cursor.SetCursor(cursorOverloadCrosshair, new Vector2(16, 16), CursorMode.ForceSoftware); // 32 / 2
                }
            } else if (gladiator != null && gladiator.WeaponSecondary.CurrentWeaponData != null) {
                if (cursorId != 2) {
                    cursorId = 2;
                    Cursor.lockState = CursorLockMode.Confined;
                    Cursor.SetCursor(cursorSuperCrosshair, new Vector2(16, 16), CursorMode.ForceSoftware); // 32 / 2
                }
            } else {
                if (cursorId != 1) {
                    cursorId = 1;
                    Cursor.lockState = CursorLockMode.Confined;
                    Cursor.SetCursor(cursorCrosshair, new Vector2(16, 16), CursorMode.ForceSoftware); // 32 / 2
                }
            }
        } else {
            // Back to the system cursor, done once per change.
            if (cursorId != 0) {
                Cursor.lockState = CursorLockMode.None;
                cursorId = 0;
                GameData.SINGLETON.ResetCursor();
            }
        }

        if (GameState.INSTANCE.State == GameStateEnum.WARMUP) {
            MusicData.INSTANCE.musicMode = 1;
            MusicData.INSTANCE.ForceMusicTwoVolume(false);
            // Starts the warm-up sequence once, when a non-zero respawn position has arrived and
            // the start animation has not begun.
            if (PlayerData.LOCAL_PLAYERDATA.nextRespawnPosition != Vector3.zero && startAnimationMode == 0) {
                startAnimationMode = 1;

                float delay = GameState.INSTANCE.timeLeftBeforeStart;
                // Spawn point with the camera's z kept, so the glide stays in the camera plane.
                Vector3 oldTargetPosition = PlayerData.LOCAL_PLAYERDATA.nextRespawnPosition.Duplicate(Camera.main.transform.position.z);
                Vector3 camTargetPosition = Vector3.zero;
                // GO TO RANDOM LOOT POINT
                GameObject[] LootPoints = GameObject.FindGameObjectsWithTag("Loot");
                if (LootPoints.Length > 0) {
                    // Random.Range with ints excludes its upper bound, so any loot point can be
                    // picked; with no loot points the map centre is used instead.
                    GameObject loot = LootPoints[Random.Range(0, LootPoints.Count())];
                    camTargetPosition = new Vector3(loot.transform.position.x, loot.transform.position.y, Camera.main.transform.position.z);
                }
                else
                    camTargetPosition = new Vector3(MapLoader.INSTANCE.TiledMap.Width / 2, MapLoader.INSTANCE.TiledMap.Height / 2, Camera.main.transform.position.z);
                Vector3 dir = (camTargetPosition - oldTargetPosition).normalized;
                // The camera begins delay * 3 units from the spawn toward the chosen point; for a
                // 5-second warm-up that is 15 units. It is then clamped by SyncBounds and glides
                // back over the same 5 seconds while the countdown runs.
                camTargetPosition = oldTargetPosition + dir * delay * 3f;
                Camera.main.transform.position = camTargetPosition;
                Camera.main.transform.position = Camera.main.GetComponent<CameraPlayer>().SyncBounds(Camera.main.transform.position);
                StartCoroutine(CameraMoveToSpawnPoint(oldTargetPosition, delay));
                StartCoroutine(StartTimerCount(GameState.INSTANCE.timeLeftBeforeStart));
            }
        } 
        // The HUD needs both a playing match and a playing local player; the enemy HP display
        // needs only the match state.
        playerInterface.gameObject.SetActive(PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING && GameState.INSTANCE.State == GameStateEnum.PLAYING);
        ennemyHP.gameObject.SetActive(GameState.INSTANCE.State == GameStateEnum.PLAYING);

        if (GameState.INSTANCE.State == GameStateEnum.PLAYING) {
            // Music mode 2 while the local player is alive in the match, 0 otherwise.
            MusicData.INSTANCE.musicMode = (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING && gladiator != null) ? 2 : 0;

            // Two one-shot music cues as time runs out. At 60 seconds left (only while alive) a
            // scratch plays and a pitch change starts; at 20 seconds left another pitch change
            // starts. fastingMusicMod keeps each from repeating.
            if (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING && gladiator != null && fastingMusicMod == 0f && GameState.INSTANCE.gameTimeleft <= 60f) {
                MusicData.INSTANCE.PlayWinningScratch(1.1f);
                StartCoroutine(MusicData.INSTANCE.TranslateMusicPitch(0.1f, 2f));
                fastingMusicMod = 1f;
            }
            if (fastingMusicMod == 1f && GameState.INSTANCE.gameTimeleft <= 20f) {
                StartCoroutine(MusicData.INSTANCE.TranslateMusicPitch(0.5f, 20f));
                fastingMusicMod = 2f;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
                MenuPopup(!menuScreen.activeSelf);

            // A tutorial starts only when none is running and the local player is in PLAYING mode.
            TutorialType newTuto = GameData.SINGLETON.TutorialSystem.GetNextTutorial(LocalData);
            if (newTuto != TutorialType.NONE && tutorialRoutine == null && PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING) {
                tutorialRoutine = ShowTutorial(newTuto, LocalData);
                StartCoroutine(tutorialRoutine);
            }

            bool isInvincible = false;
            if (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING && gladiator != null) {
                isInvincible = gladiator.isInvincible;
                // The cast applies before the division, so 125.7 seconds left becomes 125 and
                // shows as 2, 0, 5. Under 10 seconds the bare seconds also appear in red in
                // LastSeconds.
                int gminute = (int)GameState.INSTANCE.gameTimeleft / 60;
                int gsecond = (int)GameState.INSTANCE.gameTimeleft % 60;
                TimeLeft.transform.FindChild("Minute").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = gminute;
                TimeLeft.transform.FindChild("Seconde10").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = gsecond / 10;
                TimeLeft.transform.FindChild("Seconde1").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = gsecond % 10;
                if (GameState.INSTANCE.gameTimeleft < 10f) {
                    LastSeconds.color = new Color(0.75f, 0f, 0f, 1f);
                    LastSeconds.text = gsecond.ToString();
                } else
                    LastSeconds.text = string.Empty;
            }

            // While invincible, each border image is held at alpha 0.75. Afterwards it fades by 4
            // per second, about 0.19 seconds to vanish, and is disabled once alpha is 0.01 or
            // less.
            for (int i = 0; i < InviBorder.transform.childCount; i++) {
                Image child = InviBorder.transform.GetChild(i).GetComponent<Image>();
                float originalAlpha = child.color.a;
                if (isInvincible)
                    child.color = new Color(1f, 1f, 1f, 0.75f);
                else
                    child.color = new Color(1f, 1f, 1f, originalAlpha - Time.deltaTime * 4f);
                child.enabled = child.color.a > 0.01f;
            }

            // HUD
            cam.lerpToCamera = false;

            // The dead modes drive a phased screen: phase 0 starts DeadScreen, which moves the
            // phase to 2 or 3. From phase 2 on, the popups follow the player mode each frame.
            if (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.CHOOSING_SKILLS ||
				PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS ||
				PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.WAITING_FOR_SPAWN_WITHSKILLS
            ) {
				
                if (deadScreenPhase >= 2) {
                    skillPopup.SetActive(PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.CHOOSING_SKILLS);
					// timeLeft above -9 picks the waiting popup and below -9 the spectating text;
					// exactly -9 shows neither.
					waitingPopup.SetActive((PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS ||
						PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.WAITING_FOR_SPAWN_WITHSKILLS) &&
						PlayerData.LOCAL_PLAYERDATA.timeLeft > -9f);
                    spectatingText.SetActive((PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS ||
                        PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.WAITING_FOR_SPAWN_WITHSKILLS) &&
                        PlayerData.LOCAL_PLAYERDATA.timeLeft < -9f);
                    if (waitingPopup.activeSelf) {
                        // Slides the waiting popup in from the right once, on the first frame it
                        // shows in phase 2.
                        if (deadScreenPhase == 2) {
                            StartCoroutine(Tools.MoveCanvasSmoothly(waitingPopup.GetComponent<RectTransform>(), new Vector2(Screen.width, 0f), new Vector2(0f, 0f), 8f));
                            deadScreenPhase = 3;
                        }
                        cam.target = null;
                        // Rounded up: 2.3 seconds shows "3 seconds", 0.4 shows "1 second", and 0
                        // or less shows "Respawning...".
                        string currentPlayerWaitingTime = Mathf.CeilToInt(PlayerData.LOCAL_PLAYERDATA.timeLeft).ToString();
                        waitingPopup.transform.FindChild("Content").FindChild("TextRespawn").GetComponent<Text>().text = (PlayerData.LOCAL_PLAYERDATA.timeLeft > 0f ?
                            "Respawn in\n<color='#E6E6E6FF'>" + currentPlayerWaitingTime + " second" + (Mathf.CeilToInt(PlayerData.LOCAL_PLAYERDATA.timeLeft) > 1 ? "s" : string.Empty) + "</color>"
                            : "Respawning...\n");
                    }
					if (spectatingText.activeSelf) {
                        cam.lerpToCamera = true;
                        deadText.SetActive(false);
                        // With no target, this picks a gladiator of the local team; because the
                        // loop does not stop at a match, the last one found wins. If none share
                        // the team, the last gladiator in the list is taken, and with none at all
                        // the target stays null.
                        if (cam.target == null) { // Follow player on the same team that the local player
                            List<Gladiator> gladiators = GameObject.FindGameObjectsWithTag("Gladiator").Where((GameObject go) => { return go.GetComponent<Gladiator>() != null; }).Select((GameObject go) => { return go.GetComponent<Gladiator>(); }).ToList();
                            for (int i = 0; i < gladiators.Count; i++) {
                                if (gladiators[i].PlayerData.playerTeam == PlayerData.LOCAL_PLAYERDATA.playerTeam)
                                    cam.target = gladiators[i].gameObject;
                            }
                            if (cam.target == null) {
                                for (int i = 0; i < gladiators.Count; i++) {
                                    cam.target = gladiators[i].gameObject;
                                }
                            }
                        }
                    }
                } else if (deadScreenPhase == 1) {
                    // In phase 1, DeadScreen is restarted only if its handle was dropped.
                    if (deadScreenRoutine == null) {
                        deadScreenRoutine = DeadScreen();
                        StartCoroutine(deadScreenRoutine);
                    }
                } else if (deadScreenPhase == 0) {
                    deadScreenPhase = 1;
                    deadScreenRoutine = DeadScreen();
                    StartCoroutine(deadScreenRoutine);
                }
            } else {
                // Leaving the dead modes stops the dead-screen coroutine, hides its objects and
                // resets the phase, so the next death starts from phase 0.
                if (deadScreenRoutine != null)
                    StopCoroutine(deadScreenRoutine);
                deadScreenRoutine = null;
                DesactivateDeadScreen();
                deadScreenPhase = 0;
            }
            
            if (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.PLAYING) {
                if (skillListShowReady) {
                    StartCoroutine(ShowSkillList());
                    skillListShowReady = false;
                }
            } else skillListShowReady = true;

            SecondaryWeapon.SetActive(gladiator != null && gladiator.WeaponSecondary.CurrentWeaponData != null);
            if (SecondaryWeapon.activeSelf) {
                float minusSquare = 0.072f;
                // The burn fraction is mapped to 14 steps of 0.072 each; 0.5 gives 7 steps and a
                // fill of 1 - 0.504 = 0.496.
                int nbShiftSquare = Mathf.CeilToInt(gladiator.secondaryWeaponBurnPourc * 14);
                // The two-digit count scales the remaining burn share by 1 / (BurnAddPerSecond *
                // ShootDelay). For 0.5 and 0.1 that total is 20, so a burn fraction of 0.25 shows
                // ceil(15) = 15 as 1 and 5. Values above 99 show 9 and 9.
                float currentSecondaryWeaponDelay = (1f / (gladiator.WeaponSecondary.CurrentWeaponData.BurnAddPerSecond * gladiator.WeaponSecondary.CurrentWeaponData.ShootDelay));
                float currentSecondaryWeapon = Mathf.Ceil(currentSecondaryWeaponDelay - (currentSecondaryWeaponDelay * gladiator.secondaryWeaponBurnPourc));
                SecondaryWeapon.transform.FindChild("10").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = currentSecondaryWeapon > 99 ? 9 : (int)(currentSecondaryWeapon / 10f);
                SecondaryWeapon.transform.FindChild("1").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit = currentSecondaryWeapon > 99 ? 9 : (int)(currentSecondaryWeapon % 10f);
                SecondaryWeapon.transform.FindChild("Value").GetComponent<Image>().fillAmount = 1f - (minusSquare * nbShiftSquare);
                SecondaryWeapon.transform.FindChild("Weapon").GetComponent<Image>().sprite = gladiator.WeaponSecondary.CurrentWeaponData.WeaponType.GetWeaponGameData().icon;
            }
        }

        if (GameState.INSTANCE.State == GameStateEnum.FINISH) {
            // Stops local movement once the match is over.
            if (gladiator) {
                gladiator.GetComponent<MovementMotor2DOrtho>().enabled = false;
            }
            // Starts the end sequence once. Later frames only refresh the lobby countdown, clamped
            // at 0, with "second" pluralised above 1.
            if (endScreenPhase == 0) {
                MusicData.INSTANCE.musicMode = 0;
                StartCoroutine(MusicData.INSTANCE.TranslateMusicPitch(-1f, 1f));
                MusicData.INSTANCE.PlayEndSound();
                endScreenPhase = 1;
                StartCoroutine(EndScreen());
            } else {
                int secondsLeft = Mathf.CeilToInt(PlayerData.LOCAL_PLAYERDATA.timeLeft);
				if (secondsLeft < 0) secondsLeft = 0;
                endText.text = "Back to lobby in <color='#E6E6E6FF'>" + secondsLeft + " second" + (secondsLeft > 1 ? "s" : string.Empty) + "</color>";
            }
        }
    }

    /// <summary>
    /// Clears the blood overlay if one exists in the scene.
    /// </summary>
    void CleanScreen() {
        BloodScreen bloodScreen = FindObjectOfType<BloodScreen>();
        if (bloodScreen != null)
            bloodScreen.Clean();
    }

    IEnumerator ShowSkillList() {
        RectTransform rt = (RectTransform)skillList.transform;
        // Width is 0.1 per skill icon, centred on the screen; 4 icons give anchors 0.3 to 0.7, and
        // 10 or more fill the whole width after clamping.
        float min = 0.5f - 0.05f * skillList.transform.childCount;
        float max = 0.5f + 0.05f * skillList.transform.childCount;
        min = min >= 0f ? min : 0f;
        max = max <= 1f ? max : 1f;
        rt.anchorMin = new Vector2(min, rt.anchorMin.y);
        rt.anchorMax = new Vector2(max, rt.anchorMax.y);
        rt.anchoredPosition = Vector2.zero;

        yield return new WaitForSeconds(2f);

        float t = 0f;
        // After two seconds the list slides up until it is a screen height off. t grows by 0.25
        // per second and the double smooth step feeds a lerp from the current position, so the
        // motion starts slowly and ends at exactly Screen.height. It stops early if the player
        // leaves PLAYING mode again.
        while (rt.anchoredPosition.y < Screen.height) {
            if (skillListShowReady)
                yield break;

            t += Time.deltaTime * 0.25f;
            rt.anchoredPosition = new Vector2(0f, Mathf.Lerp(rt.anchoredPosition.y, Screen.height, Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t))));
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator DeadScreen() {
        // Sets phase 2 or 3 itself when done, which Update reads to decide which popups to show
        // next.
        deadScreen.SetActive(true);
        MusicData.INSTANCE.musicMode = 0;
        MusicData.INSTANCE.ForceMusicTwoVolume(true);
        SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.GLADIATOR_ONDEAD);
        string[] deadTexts = { "You died", "Nope", "Git gud", "Rekt" , "EZ", "Yolo", "Scrub", "Yo", "Try again mofo", "Shit" };
        // Random.Range with ints excludes its upper bound, so each entry can be picked.
        this.deadText.transform.FindChild("DeadText").GetComponent<Text>().text = deadTexts[Random.Range(0, deadTexts.Length)];

        yield return new WaitForSeconds(1);
        // When choosing skills, this waits another half second, then shows the two proposed skills
        // sliding in from the right. It sets phase 3 directly, skipping the waiting popup.
        if (PlayerData.LOCAL_PLAYERDATA.PlayerMode == PlayerMode.CHOOSING_SKILLS) {
            yield return new WaitForSeconds(0.5f);
            this.deadText.SetActive(true);
            deadScreenPhase = 3;
            this.deadText.transform.FindChild("DeadText").GetComponent<Text>().text = "Choose a new skill!";
            skillPopup.SetActive(true);
            StartCoroutine(Tools.MoveCanvasSmoothly(skillPopup.GetComponent<RectTransform>(), new Vector2(Screen.width, 0f), new Vector2(0f, 0f), 8f));
            DTCModifierContainer skill1 = GameData.SKILL_LIST[PlayerData.LOCAL_PLAYERDATA.NextSkillBrancheId1][PlayerData.LOCAL_PLAYERDATA.NextSkillId1];
            DTCModifierContainer skill2 = GameData.SKILL_LIST[PlayerData.LOCAL_PLAYERDATA.NextSkillBrancheId2][PlayerData.LOCAL_PLAYERDATA.NextSkillId2];
            int idb1 = PlayerData.LOCAL_PLAYERDATA.NextSkillBrancheId1;
            int idb2 = PlayerData.LOCAL_PLAYERDATA.NextSkillBrancheId2;
            // Title and description colour follow the skill branch: branches 0 and 1 each have
            // their own colour, and any other id takes the third.
            Color c1 = (idb1 == 0 ? new Color(0.95f, 0.38f, 0f) : (idb1 == 1 ? new Color(0.42f, 0.62f, 0.28f) : new Color(0.28f, 0.62f, 0.55f)));
            Color c2 = (idb2 == 0 ? new Color(0.95f, 0.38f, 0f) : (idb2 == 1 ? new Color(0.42f, 0.62f, 0.28f) : new Color(0.28f, 0.62f, 0.55f)));
            Transform left = skillPopup.transform.FindChild("Content").FindChild("LeftPart");
            left.FindChild("Skill").GetComponent<Image>().sprite = skill1.Sprite;
            // Only the left skill shows the master frame and the "SUPER " prefix when the next
            // skill is in master mode.
            left.FindChild("Skill").FindChild("Frame").GetComponent<Image>().sprite = (PlayerData.LOCAL_PLAYERDATA.nextSkillMasterMode ? masterFrame : frame);
            left.FindChild("Title").GetComponent<Text>().text = (PlayerData.LOCAL_PLAYERDATA.nextSkillMasterMode ? "SUPER " : string.Empty) + skill1.Name;
            left.FindChild("Title").GetComponent<Text>().color = c1;
            left.FindChild("Description").GetComponent<Text>().text = skill1.Description;
            left.FindChild("Description").GetComponent<Text>().color = c1;
            Transform right = skillPopup.transform.FindChild("Content").FindChild("RightPart");
            right.FindChild("Skill").GetComponent<Image>().sprite = skill2.Sprite;
            right.FindChild("Title").GetComponent<Text>().text = skill2.Name;
            right.FindChild("Title").GetComponent<Text>().color = c2;
            right.FindChild("Description").GetComponent<Text>().text = skill2.Description;
            right.FindChild("Description").GetComponent<Text>().color = c2;
        } else {
            this.deadText.SetActive(true);
            waitingPopup.SetActive(false);
            // Otherwise the dead text shows for 1 second, or 2 when respawnMode is 1 and timeLeft
            // is below -9. Phase 2 then lets Update show the waiting or spectating view.
            yield return new WaitForSeconds(GameState.INSTANCE.respawnMode == 1 && PlayerData.LOCAL_PLAYERDATA.timeLeft < -9f ? 2f : 1f);
            deadScreenPhase = 2;
        }
    }

    IEnumerator EndScreen() {
        // Clears the blood, the dead screen and the menu first so the end screen stands alone;
        // "time up" then shows for three seconds before the score popup.
        CleanScreen();
        if (deadScreenRoutine != null) StopCoroutine(deadScreenRoutine);
        deadScreen.SetActive(false);
        MenuPopup(false);

        endScreen.SetActive(true);
        timeUp.SetActive(true);
        scorePopup.SetActive(false);

        yield return new WaitForSeconds(3);

        timeUp.SetActive(false);
        scorePopup.SetActive(true);

        GameObject[] Players = GameObject.FindGameObjectsWithTag("Player");
        // Sorted by score, highest first; this order sets the winner names, the best player and
        // the score table rows.
        Players = Players.OrderByDescending(e => e.GetComponent<PlayerData>().score).ToArray();
        // A team's total is the sum of its members' rounded scores. Only teams whose total equals
        // the highest remain, so more than one left means a draw.
        Dictionary<int, int> teamScores = new Dictionary<int, int>();
        foreach (GameObject go in Players) {
            PlayerData pd = go.GetComponent<PlayerData>();
            if (!teamScores.ContainsKey(pd.playerTeam)) teamScores.Add(pd.playerTeam, 0);
            teamScores[pd.playerTeam] += Mathf.RoundToInt(pd.score);
        }
        int maxScore = teamScores.Max((KeyValuePair<int, int> kvp) => { return kvp.Value; });
        List<int> teamKeys = teamScores.Keys.ToList();
        foreach (int id in teamKeys) {
            if (Mathf.Abs(teamScores[id] - maxScore) > 0.1f) teamScores.Remove(id);
        }
        bool isDraw = teamScores.Count > 1;
        PlayerData bestPlayer = null;
        List<PlayerData> winningPlayers = new List<PlayerData>();
        string winningNames = string.Empty;
        Dictionary<int, int>.KeyCollection winningTeamsKeys = teamScores.Keys;
        // Collects the names of all players on the remaining teams; since players are sorted,
        // bestPlayer is the top scorer among them.
        foreach (GameObject go in Players) {
            PlayerData pd = go.GetComponent<PlayerData>();
            if (winningTeamsKeys.Contains(pd.playerTeam)) {
                if (winningNames.Length > 0)
                    winningNames += ", ";
                winningNames += pd.playerName;
                winningPlayers.Add(pd);
                if (bestPlayer == null)
                    bestPlayer = pd;
            }
        }

        float finalScore = PlayerData.LOCAL_PLAYERDATA.score;
        if (GameState.INSTANCE.gladiatorScoreRatio > 20f || GameState.INSTANCE.boxScoreRatio > 20f)
            finalScore /= Mathf.Max(GameState.INSTANCE.gladiatorScoreRatio, GameState.INSTANCE.boxScoreRatio) / 20f;
        // A win is recorded only when there is no draw and the local player is on the winning
        // team.
        GameData.SINGLETON.UpdateScore(Mathf.RoundToInt(PlayerData.LOCAL_PLAYERDATA.score), !isDraw && winningPlayers.Contains(PlayerData.LOCAL_PLAYERDATA));

        // SCORE DISPLAY
        Transform scorePanel = scorePopup.transform.FindChild("Panel");
        // Two tied one-player teams give "DRAW!", then both names and "win!".
        scorePanel.FindChild("WinText").GetComponent<Text>().text = (isDraw ? "DRAW!\n" : string.Empty) + winningNames + " " + (winningPlayers.Count() == 1 ? "wins" : "win") + "!\n";
        GladiatorSpriteManager winnerAvatar = null;
        GladiatorSpriteManager winnerShadow = null;
        Image[] oldAvatarShadowChildsMat = null;
        // The winner avatar and a shadow copy are built from the best player's avatar id and team.
        // The shadow's images get the GUI text shader and a white colour, making a flat white
        // silhouette that fades out as the panel slides in.
        if (!isDraw && bestPlayer != null) {
            winnerAvatar = scorePopup.transform.FindChild("Gagnant").FindChild("True").GetComponent<GladiatorSpriteManager>();
            winnerShadow = scorePopup.transform.FindChild("Gagnant").FindChild("Shadow").GetComponent<GladiatorSpriteManager>();
            winnerAvatar.avatar = (GladiatorAvatarEnum)bestPlayer.avatarId;
            winnerAvatar.color = bestPlayer.playerTeam;
            winnerShadow.avatar = (GladiatorAvatarEnum)bestPlayer.avatarId;
            winnerShadow.color = bestPlayer.playerTeam;
            winnerAvatar.SetProperties();
            winnerAvatar.avatar.UpdateSpriteTileset(winnerAvatar);
            winnerShadow.SetProperties();
            winnerShadow.avatar.UpdateSpriteTileset(winnerShadow, true);
            // TEXT IMAGE PLUGIN
            oldAvatarShadowChildsMat = winnerShadow.GetComponentsInChildren<Image>();
            Shader guiText = Shader.Find("GUI/Text Shader");
            foreach (var img in oldAvatarShadowChildsMat) {
                img.material.shader = guiText;
                img.material.color = new Color(1f, 1f, 1f, 1f);
            }
        } else {
            scorePopup.transform.FindChild("Gagnant").gameObject.SetActive(false);
        }

        RectTransform scorePanelRect = (RectTransform)scorePanel;
        // The panel starts one screen width to the left and slides to 0 over two seconds, as t
        // grows by 0.5 per second.
        scorePanelRect.anchoredPosition = new Vector2(-Screen.width, scorePanelRect.anchoredPosition.y);
        AudioSource audioEndSound = GetComponent<AudioSource>();
        yield return new WaitForEndOfFrame();
        // The win sound plays for any player on a remaining team, including tied teams in a draw;
        // everyone else hears the lose sound.
        audioEndSound.clip = winningPlayers.Contains(PlayerData.LOCAL_PLAYERDATA) ? winSound : loseSound;
        audioEndSound.volume = MusicData.INSTANCE.musicMasterVolume;
        audioEndSound.Play();
        float t = 0f;
        while (t < 1f) {
            t += Time.deltaTime * 0.5f;
            float value = Mathf.Lerp(-Screen.width, 0f, Mathf.SmoothStep(0f, 1f, t));
            scorePanelRect.anchoredPosition = new Vector2(value, scorePanelRect.anchoredPosition.y);
            if (winnerShadow != null) {
                Color matColor = new Color(1f, 1f, 1f, 1f - Mathf.SmoothStep(0f, 1f, t));
                Shader guiText = Shader.Find("GUI/Text Shader");
                foreach (var img in oldAvatarShadowChildsMat) {
                    img.material.shader = guiText;
                    img.material.color = matColor;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        scorePanelRect.anchoredPosition = new Vector2(0f, scorePanelRect.anchoredPosition.y);

        yield return new WaitForSeconds(2.0f);

        Transform scoreInfo = scorePanel.FindChild("Other");
        scoreInfo.gameObject.SetActive(true);
        // Rows are filled in descending score order with name, score and skill count coloured by
        // team; unused rows are emptied.
        string[] players = { "Joueur1", "Joueur2", "Joueur3", "Joueur4" };
        int currentPlayer = 0;
        foreach (GameObject go in Players) {
            PlayerData pd = go.GetComponent<PlayerData>();
            if (pd == null) continue;

            GladiatorAvatarColorEnum teamColor = (GladiatorAvatarColorEnum)pd.playerTeam;
            string colorHex = Tools.ColorToHex(GladiatorAvatarColorEnum_Extension.GetTeamColor(teamColor));
            scoreInfo.FindChild("Score").FindChild(players[currentPlayer]).FindChild("Nom").GetComponent<Text>().text = "<color=#" + colorHex + ">" + pd.playerName + "</color>";
            scoreInfo.FindChild("Score").FindChild(players[currentPlayer]).FindChild("Score").GetComponent<Text>().text = "<color=#" + colorHex + ">" + pd.score.ToString() + "</color>";
            scoreInfo.FindChild("Score").FindChild(players[currentPlayer]).FindChild("Level").GetComponent<Text>().text = "<color=#" + colorHex + ">" + pd.nbSkills.ToString() + "</color>";
            currentPlayer++;
        }
        while (currentPlayer < 4) {
            scoreInfo.FindChild("Score").FindChild(players[currentPlayer]).FindChild("Nom").GetComponent<Text>().text = string.Empty;
            scoreInfo.FindChild("Score").FindChild(players[currentPlayer]).FindChild("Score").GetComponent<Text>().text = string.Empty;
            scoreInfo.FindChild("Score").FindChild(players[currentPlayer]).FindChild("Level").GetComponent<Text>().text = string.Empty;
            currentPlayer++;
        }
        yield return new WaitForEndOfFrame();

        RectTransform rscore = (RectTransform)scoreInfo.FindChild("Score");
        // In a draw there is no winner avatar, so the score block is re-centred on the screen,
        // keeping its width.
        if (isDraw) {
            float size = rscore.anchorMax.x - rscore.anchorMin.x;
            rscore.anchorMin = new Vector2(0.5f - size / 2f, rscore.anchorMin.y);
            rscore.anchorMax = new Vector2(0.5f + size / 2f, rscore.anchorMax.y);
        }

        Vector2 rScoreMin = rscore.anchorMin;
        Vector2 rScoreMax = rscore.anchorMax;
        RectTransform rgagnant = (RectTransform)scorePopup.transform.FindChild("Gagnant");
        Vector2 rgagnantMin = Vector2.zero;
        Vector2 rgagnantMax = Vector2.zero;
        if (!isDraw) {
            rgagnantMin = rgagnant.anchorMin;
            rgagnantMax = rgagnant.anchorMax;
        }
        t = 0f;
        while (t < 1f) {
            t += Time.deltaTime * 1.5f;
            t = t > 1f ? 1f : t;

            // The score block enters from the right: its left anchor starts at 1 and eases back to
            // its place with a sine curve over about two-thirds of a second (t grows by 1.5 per
            // second). Outside a draw, the winner shifts left by 0.25 at the same time.
            float scoreOffset = Mathf.Lerp(1 - rScoreMin.x, 0f, Mathf.Sin(t * Mathf.PI * 0.5f));
            rscore.anchorMin = new Vector2(rScoreMin.x + scoreOffset, rScoreMin.y);
            rscore.anchorMax = new Vector2(rScoreMax.x + scoreOffset, rScoreMax.y);

            if (!isDraw) {
                float gagnantOffset = Mathf.Lerp(0, -0.25f, Mathf.Sin(t * Mathf.PI * 0.5f));
                rgagnant.anchorMin = new Vector2(rgagnantMin.x + gagnantOffset, rgagnantMin.y);
                rgagnant.anchorMax = new Vector2(rgagnantMax.x + gagnantOffset, rgagnantMax.y);
            }

            yield return new WaitForEndOfFrame();
        }

        // Marks the end screen as finished.
        endScreenPhase = 2;
    }

    /// <summary>
    /// Hides every dead-screen object; Update calls it on each playing-match frame where the player
    /// is not in a dead mode.
    /// </summary>
    void DesactivateDeadScreen() {
        deadScreen.SetActive(false);
        deadText.SetActive(false);
        skillPopup.SetActive(false);
		waitingPopup.SetActive(false);
    }

    /// <summary>
    /// Called when the local player gains a skill. An icon already in the list only has its frame
    /// updated (to the master frame when masterMode); otherwise a new element is created under the
    /// list.
    /// </summary>
    public void AddSkillSprite(Sprite sprite, bool masterMode) {
        for (int i = 0; i < skillList.transform.childCount; i++) {
            Image img = skillList.transform.GetChild(i).GetComponent<Image>();
            if (img.sprite == sprite) {
                img.transform.FindChild("Frame").GetComponent<Image>().sprite = (masterMode ? masterFrame : frame);
                return;
            }
        }
        GameObject go = GameObject.Instantiate(skillListElement);
        go.transform.SetParent(skillList.transform, false);
        go.GetComponent<Image>().sprite = sprite;
        go.transform.FindChild("Frame").GetComponent<Image>().sprite = (masterMode ? masterFrame : frame);
    }

    /// <summary>
    /// "READY" appears once two seconds or less remain; before that the text is left as it was. At
    /// zero, "FIGHT!" shows for one second and then clears.
    /// </summary>
    IEnumerator StartTimerCount(float delay) {
        while (delay > 0f) {
            if (delay <= 2f)
                startTimer.text = "READY";
            yield return new WaitForEndOfFrame();
            delay -= Time.deltaTime;
        }
        startTimer.text = "FIGHT!";
        yield return new WaitForSeconds(1f);
        startTimer.text = string.Empty;
    }

    /// <summary>
    /// Eases the camera from where it is to the spawn point, clamped by SyncBounds, over delay
    /// seconds using sin(t·π/2) so it slows at the end. A delay of 0 makes the step infinite, so t
    /// clamps to 1 and the camera arrives on the first frame.
    /// </summary>
    IEnumerator CameraMoveToSpawnPoint(Vector3 target, float delay) {
        Vector3 exCamPosition = Camera.main.transform.position;
        target = Camera.main.GetComponent<CameraPlayer>().SyncBounds(target);
        float t = 0f, ratio = 1f / delay;
        do {
            t += Time.deltaTime * ratio;
            t = t <= 1f ? t : 1f;
            float smoothStep = Mathf.Sin(t * Mathf.PI * 0.5f);
            cam.transform.position = Vector3.Lerp(exCamPosition, target, smoothStep);
            yield return new WaitForEndOfFrame();
        } while (t < 1f);
    }

    IEnumerator ShowTutorial(TutorialType type, PlayerData data) {
        // Waits two seconds, then slides the modal down by 0.3 of the screen over one second.
        yield return new WaitForSeconds(2f);
        TutorialWork tutorial = GameData.SINGLETON.TutorialSystem.GetTutorialWork(type);

        RectTransform rect = ModalTutorial.transform as RectTransform;
        Text text = rect.FindChild("Text").GetComponent<Text>();
        Image image = rect.FindChild("OK").GetComponent<Image>();

        text.text = tutorial.Text;
        image.fillAmount = 0f;
        image.rectTransform.localScale = new Vector3(0.75f, 0.75f, 1f);
        Vector2 min = rect.anchorMin, max = rect.anchorMax;

        SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.POWERUP_LOST);

        float t = 0f;
        do {
            t += Time.deltaTime;
            t = (t <= 1f) ? t : 1f;
            float decal = Mathf.Lerp(0f, 0.3f, Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t)));
            rect.anchorMin = new Vector2(rect.anchorMin.x, min.y - decal);
            rect.anchorMax = new Vector2(rect.anchorMax.x, max.y - decal);
            yield return new WaitForEndOfFrame();
        } while (t < 1f);

        bool tutorialDone = false;
        // The tutorial's check is called every frame until it returns true or the player leaves
        // PLAYING mode; its result is kept to tell the two endings apart.
        while (!(tutorialDone = tutorial.Action.Invoke(GameData.SINGLETON.TutorialSystem, data)) && data.PlayerMode == PlayerMode.PLAYING) {
            yield return new WaitForEndOfFrame();
        }


        if (tutorialDone) {
            // Tutorial types are combined as bit flags into the saved level, and the save is
            // written at once, so a finished tutorial is remembered.
            int currentTutoLevel = GameData.SINGLETON.CurrentSave.tutorialLevel;
            TutorialType currentTutoType = (TutorialType)currentTutoLevel;
            currentTutoType |= type;
            GameData.SINGLETON.CurrentSave.tutorialLevel = (int)currentTutoType;
            GameData.SINGLETON.Save();

            GameData.SINGLETON.TutorialSystem.RemoveTutorialDone(type);
            SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.POWERUP_GAIN);
            t = 0f;
            // Fills the OK image and grows it from 0.75 to 1.0 over half a second, waits half a
            // second, then slides the modal back up over one second.
            do {
                t += Time.deltaTime * 2f;
                t = (t <= 1f) ? t : 1f;
                float scale = Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t)) * 0.25f;
                image.fillAmount = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t)));
                image.rectTransform.localScale = new Vector3(0.75f + scale, 0.75f + scale, 1f);
                yield return new WaitForEndOfFrame();
            } while (t < 1f);

            yield return new WaitForSeconds(0.5f);

            t = 0f;
            do {
                t += Time.deltaTime;
                t = (t <= 1f) ? t : 1f;
                float decal = Mathf.Lerp(0.3f, 0f, Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t)));
                rect.anchorMin = new Vector2(rect.anchorMin.x, min.y - decal);
                rect.anchorMax = new Vector2(rect.anchorMax.x, max.y - decal);
                yield return new WaitForEndOfFrame();
            } while (t < 1f);
        } else {
            // An abandoned tutorial snaps the modal back to its starting anchors without marking
            // anything done.
            rect.anchorMin = min;
            rect.anchorMax = max;
            yield return new WaitForEndOfFrame();
        }

        tutorialRoutine = null;
    }

    /// <summary>
    /// Stops the music, plays the back sound, disconnects through the lobby manager if one is
    /// found, then loads the "MultiplayerInterface" scene.
    /// </summary>
    public void Disconnect() {
        MusicData.INSTANCE.musicMode = 0;
        MusicData.INSTANCE.StopAmbientMusic();
        SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.BACK);
        ExtendedNetworkLobbyManager NManager = FindObjectOfType<ExtendedNetworkLobbyManager>();
        if (NManager != null) {
            NManager.Disconnect();
        }

		SceneManager.LoadScene("MultiplayerInterface");
    }

    /// <summary>
    /// Used by Escape in Update and by EndScreen; while the menu is open, Update gives back the
    /// system cursor.
    /// </summary>
    public void MenuPopup(bool open) {
        SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);
        menuScreen.SetActive(open);
    }

    /// <summary>
    /// Restarts the kill flash at full strength; at killEffectRate 4 it fades out in a quarter
    /// second.
    /// </summary>
    public void SetKillEffect() {
        killEffectT = 0f;
    }
}
