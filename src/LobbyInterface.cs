/*
 * Drives a networked game lobby screen, redrawing every player slot, the connection status line,
 * the match type and the map name each frame from the shared GameState singleton and the
 * PlayerLobby objects tagged "LobbyPlayer". Start binds the configuration sliders and mode buttons
 * so that UI edits write straight into GameState's networked setters. Update then reads that state
 * back into the view. The remaining public methods are UI callbacks: they play a menu sound and
 * forward to the local PlayerLobby's commands, or they change the map and game parameters, which
 * only the host may do.
 */
using Open.Nat;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LobbyInterface : MonoBehaviour
{
    // Lobby stuff
    public LobbySlot[] slots;
    /// <summary>
    /// Despite the name, this also holds the host's external IP and master server status; clients
    /// see their ping here.
    /// </summary>
    public Text ping;
    public GameObject modeSelection;
    public GameObject mapSelection;
    public GameObject gameConfiguration;
    /// <summary>
    /// While this popup is open, gladiator previews in the slots are hidden so they do not show
    /// through it.
    /// </summary>
    public GameObject popupConfiguration;

    // Configuration stuff
    [Header("Game State Sliders")]
    public Slider gameDurationSelector;
    public Slider powerupSpeedRatioSelector;
    public Slider skillSpeedRatioSelector;
    public Slider gladiatorScoreRatioSelector;
    public Slider boxScoreRatioSelector;

    public Slider gladiatorHpRatioSelector;
    public Slider gladiatorMovementSpeedSelector;
    public Slider gladiatoDashRegenRatio;
    public Slider boxHpRatioSelector;

    public Button respawnModeIncrease, respawnModeDecrease;
    public Button forcedWeaponModeIncrease, forcedWeaponModeDecrease;
    public Button forcedSkillModeIncrease, forcedSkillModeDecrease;
    public Button boxModeIncrease, boxModeDecrease;

    /// <summary>
    /// Each frame these setters have their first target pointed at the GameState object, since that
    /// object may not exist yet when the lobby starts.
    /// </summary>
    public SetTextFromValue[] tfvSetters;

    /// <summary>
    /// Removing all listeners first keeps repeated calls from stacking duplicate handlers on the
    /// same slider or button. The lambdas read GameState.INSTANCE only when they fire, so binding
    /// works even before GameState exists. Only the final value copy needs the null check.
    /// </summary>
    public void UpdateConfigurationSelectors()
    {
        gameDurationSelector.onValueChanged.RemoveAllListeners();
        powerupSpeedRatioSelector.onValueChanged.RemoveAllListeners();
        skillSpeedRatioSelector.onValueChanged.RemoveAllListeners();
        gladiatorScoreRatioSelector.onValueChanged.RemoveAllListeners();
        boxScoreRatioSelector.onValueChanged.RemoveAllListeners();
        gladiatorHpRatioSelector.onValueChanged.RemoveAllListeners();
        gladiatorMovementSpeedSelector.onValueChanged.RemoveAllListeners();
        gladiatoDashRegenRatio.onValueChanged.RemoveAllListeners();
        boxHpRatioSelector.onValueChanged.RemoveAllListeners();

        gameDurationSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkgameDuration = v);
        powerupSpeedRatioSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkpowerupSpeedRatio = v);
        skillSpeedRatioSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkskillSpeedRatio = v);
        gladiatorScoreRatioSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkgladiatorScoreRatio = v);
        boxScoreRatioSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkboxScoreRatio = v);
        gladiatorHpRatioSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkgladiatorHpRatio = v);
        gladiatorMovementSpeedSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkgladiatorMovementSpeedRatio = v);
        gladiatoDashRegenRatio.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkgladiatorDashRegenRatio = v);
        boxHpRatioSelector.onValueChanged.AddListener((v) => GameState.INSTANCE.NetworkboxHpRatio = v);

        respawnModeIncrease.onClick.RemoveAllListeners();
        respawnModeDecrease.onClick.RemoveAllListeners();
        forcedWeaponModeIncrease.onClick.RemoveAllListeners();
        forcedWeaponModeDecrease.onClick.RemoveAllListeners();
        forcedSkillModeIncrease.onClick.RemoveAllListeners();
        forcedSkillModeDecrease.onClick.RemoveAllListeners();
        boxModeIncrease.onClick.RemoveAllListeners();
        boxModeDecrease.onClick.RemoveAllListeners();

        respawnModeIncrease.onClick.AddListener(() => { GameState.INSTANCE.SetRespawnMode(true); });
        respawnModeDecrease.onClick.AddListener(() => { GameState.INSTANCE.SetRespawnMode(false); });
        forcedWeaponModeIncrease.onClick.AddListener(() => { GameState.INSTANCE.SetForcedWeapon(true); });
        forcedWeaponModeDecrease.onClick.AddListener(() => { GameState.INSTANCE.SetForcedWeapon(false); });
        forcedSkillModeIncrease.onClick.AddListener(() => { GameState.INSTANCE.SetSkillBranch(true); });
        forcedSkillModeDecrease.onClick.AddListener(() => { GameState.INSTANCE.SetSkillBranch(false); });
        boxModeIncrease.onClick.AddListener(() => { GameState.INSTANCE.SetBoxModes(true); });
        boxModeDecrease.onClick.AddListener(() => { GameState.INSTANCE.SetBoxModes(false); });

        // Assigning a slider value fires onValueChanged when the value differs, so these lines
        // also send the same values back through the Network setters.
        if (GameState.INSTANCE == null) return;
        gameDurationSelector.value = GameState.INSTANCE.gameDuration;
        powerupSpeedRatioSelector.value = GameState.INSTANCE.powerupSpeedRatio;
        skillSpeedRatioSelector.value = GameState.INSTANCE.skillSpeedRatio;
        gladiatorScoreRatioSelector.value = GameState.INSTANCE.gladiatorScoreRatio;
        boxScoreRatioSelector.value = GameState.INSTANCE.boxScoreRatio;
        gladiatorHpRatioSelector.value = GameState.INSTANCE.gladiatorHpRatio;
        gladiatorMovementSpeedSelector.value = GameState.INSTANCE.gladiatorMovementSpeedRatio;
        gladiatoDashRegenRatio.value = GameState.INSTANCE.gladiatorDashRegenRatio;
        boxHpRatioSelector.value = GameState.INSTANCE.boxHpRatio;
    }

    /// <summary>
    /// The cursor is reset before the selectors are bound.
    /// </summary>
    void Start()
    {
        GameData.SINGLETON.ResetCursor();
        UpdateConfigurationSelectors();
    }

    void Update()
    {
        if(GameState.INSTANCE != null)
        {
            for (int i = 0; i < tfvSetters.Length; ++i)
            {
                // Reassigned every frame rather than once, so a GameState that is spawned or
                // replaced later is picked up.
                tfvSetters[i].targets[0] = GameState.INSTANCE.gameObject;
            }
        }

        // -1 matches no slot, so without a local lobby player no slot shows the author panel.
        int localplayerId = PlayerLobby.LOCAL_PLAYERLOBBY == null ? -1 : PlayerLobby.LOCAL_PLAYERLOBBY.playerId;
        PlayerLobby[] playerLobbies = GameObject.FindGameObjectsWithTag("LobbyPlayer").Select(go => go.GetComponent<PlayerLobby>()).ToArray();
        int[] playerLobbiesIds = playerLobbies.Select(lobbyPlayer => lobbyPlayer.playerId).ToArray();
        bool active;
        foreach (LobbySlot slot in slots)
        {
            // A slot counts as active when any lobby player's id equals its slot number, whether
            // that player is local or remote.
            active = playerLobbiesIds.Contains(slot.slotNumber);

            GameObject so_player = slot.transform.FindChild("PanelAuthor").gameObject;
            GameObject so_other = slot.transform.FindChild("PanelOther").gameObject;
            GameObject so_free = slot.transform.FindChild("PanelFree").gameObject;
            GameObject so_gladiator = slot.transform.FindChild("Gladiator").gameObject;
            GameObject so_player_name = slot.transform.FindChild("PlayerName").gameObject;

            // Exactly one of the three panels is shown: author for the local player's slot, other
            // for a remote player's slot, free for the rest.
            so_player.SetActive(slot.slotNumber == localplayerId);
            so_other.SetActive(slot.slotNumber != localplayerId && playerLobbiesIds.Contains(slot.slotNumber));
            so_free.SetActive(!so_player.activeSelf && !so_other.activeSelf);
            so_gladiator.SetActive(active && !popupConfiguration.activeSelf);
            so_player_name.SetActive(active);

            // The team selector is shown only while the slot is OPEN.
            slot.transform.FindChild("Team").FindChild("Selection").gameObject.SetActive(GameState.INSTANCE != null && GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.OPEN);

            Text teamText = slot.transform.FindChild("Team").FindChild("Selection").GetComponent<Text>();
            if (GameState.INSTANCE != null) teamText.color = ((GladiatorAvatarColorEnum)GameState.INSTANCE.GetSlotTeam(slot.slotNumber)).GetTeamColor(teamText.color.a);

            // This gives 0 for seconds 0 to 2, 1 for seconds 2 to 4, and so on, so the label
            // alternates every two seconds between the team name and the word "Team".
            int currentFrame = (int)(Time.timeSinceLevelLoad / 2f) % 2;
            string teamLabel = currentFrame >= 1 || GameState.INSTANCE == null ? "Team" : ((GladiatorAvatarColorEnum)GameState.INSTANCE.GetSlotTeam(slot.slotNumber)).GetTeamName();
            OptimizationTool.SetText(teamText, teamLabel);

            // Picks the local player for the author panel and the matching remote player for the
            // other panel. First cannot fail there, because the other panel is only active when
            // some id equals the slot number. Free slots get null.
            PlayerLobby player = so_player.activeSelf ? PlayerLobby.LOCAL_PLAYERLOBBY : so_other.activeSelf ? playerLobbies.Where(lobbyPlayer => lobbyPlayer.playerId == slot.slotNumber).First() : null;

            Color slotColor = slot.GetComponent<Image>().color;
            // The target alpha encodes slot status: 0 when CLOSED or when there is no GameState,
            // .25 when OPEN and empty, .5 when a player has not clicked ready, and 1 when the
            // player is ready or the slot holds a bot.
            float targetAlpha = 0;
            if (GameState.INSTANCE != null)
            {
                if (GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.CLOSED)
                {
                    targetAlpha = 0;
                }
                else if (GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.OPEN && player == null && !GameState.INSTANCE.isSlotBot(slot.slotNumber))
                {
                    targetAlpha = .25f;
                }
                else if (GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.OPEN && player != null && !player.GetComponent<NetworkLobbyPlayer>().readyToBegin)
                {
                    targetAlpha = .5f;
                }
                else if (GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.OPEN && player != null && player.GetComponent<NetworkLobbyPlayer>().readyToBegin || GameState.INSTANCE.isSlotBot(slot.slotNumber))
                {
                    targetAlpha = 1;
                }
            }

            // Moves a fraction of the remaining gap each frame. At 60 fps fadeStep is about 0.067,
            // so alpha eases toward its target over a fraction of a second. The clamp to 1 makes a
            // long frame snap straight to the target instead of overshooting.
            float fadeStep = Time.deltaTime * 4;
            float newAlpha = Mathf.Lerp(slotColor.a, targetAlpha, fadeStep > 1 ? 1 : fadeStep);


            // With a GameState present, the slot takes its team colour with the faded alpha.
            // Otherwise it keeps its own RGB.
            Color cAvatar = GameState.INSTANCE == null ? new Color(slotColor.r, slotColor.g, slotColor.b, newAlpha) : ((GladiatorAvatarColorEnum)GameState.INSTANCE.GetSlotTeam(slot.slotNumber)).GetTeamColor(newAlpha);
            slot.GetComponent<Image>().color = cAvatar;

            if (player != null)
            {
                if (so_player_name.activeSelf)
                {
                    so_player_name.GetComponent<Text>().SetText(player.playerName);
                }

                if (so_player.activeSelf)
                {
                    // The ready toggle is hidden once the player is moving to the game. Before
                    // that, it reads "Ready!" when not ready and "Cancel" when already ready.
                    if (player.readyForTransition)
                    {
                        so_player.transform.FindChild("Ready").gameObject.SetActive(false);
                    }
                    else
                    {
                        so_player.transform.FindChild("Ready").gameObject.SetActive(true);
                        so_player.transform.FindChild("Ready").FindChild("Text").GetComponent<Text>().SetText(!player.GetComponent<NetworkLobbyPlayer>().readyToBegin ? "Ready!" : "Cancel");
                    }
                    // Resolves the selected weapon id to its weapon game data to show its icon.
                    so_player.transform.FindChild("Arme").FindChild("Selection").GetComponent<Image>().sprite = ((WeaponEnum)player.idWeapon).GiveWeaponTo(null, true).WeaponType.GetWeaponGameData().icon;
                    so_player.transform.FindChild("Specialisation").FindChild("Selection").GetComponent<Image>().sprite = ((SpecializationEnum)player.idSpecialization).GetSprite();
                }
                else if (so_other.activeSelf)
                {
                    // Only the host can kick a remote player, and not once that player is moving
                    // to the game.
                    so_other.transform.FindChild("KickButton").gameObject.SetActive(NetworkServer.active && !player.readyForTransition);
                    so_other.transform.FindChild("Ready").GetComponent<Text>().SetText(!player.GetComponent<NetworkLobbyPlayer>().readyToBegin ? string.Empty : "Ready!");
                }
            }

            // Free slots expose slot type and bot controls. The selectors are shown only on the
            // host, while clients see just the current values.
            if (so_free.activeSelf)
            {
                so_free.transform.FindChild("TeamSelecteur").gameObject.SetActive(NetworkServer.active && GameState.INSTANCE != null && GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.OPEN);
                so_free.transform.FindChild("TypeSlot").FindChild("Selecteur").gameObject.SetActive(NetworkServer.active);
                so_free.transform.FindChild("TypeSlot").FindChild("Selection").GetComponent<Text>().SetText(GameState.INSTANCE == null ? "..." : GameState.INSTANCE.GetSlotState(slot.slotNumber).GetName().ToUpper());

                so_free.transform.FindChild("BotOptions").gameObject.SetActive(GameState.INSTANCE != null && GameState.INSTANCE.GetSlotState(slot.slotNumber) == SlotStateEnum.OPEN);
                so_free.transform.FindChild("BotOptions").FindChild("Selecteur").gameObject.SetActive(NetworkServer.active);

                string botLabel = string.Empty;

                // -1 when there is no GameState. That value, and any level outside 0 to 3, leaves
                // the label empty.
                switch (GameState.INSTANCE == null ? -1 : GameState.INSTANCE.GetSlotBotLevel(slot.slotNumber))
                {
                    case 0:
                        botLabel = "No bot";
                        break;
                    case 1:
                        botLabel = "<color=\"#6b9e47\">Easy\nbot</color>";
                        break;
                    case 2:
                        botLabel = "<color=\"#479e8c\">Medium\nbot</color>";
                        break;
                    case 3:
                        botLabel = "<color=\"#f26000\">Hard\nbot</color>";
                        break;
                }

                so_free.transform.FindChild("BotOptions").FindChild("Selection").GetComponent<Text>().SetText(botLabel);
            }

            if (so_gladiator.activeSelf)
            {
                GladiatorSpriteManager gsm = so_gladiator.GetComponent<GladiatorSpriteManager>();

                // The sprite is rebuilt only when the avatar or team differs from what the manager
                // already shows, not on every frame. player is non-null here, because the
                // gladiator is only active for occupied slots.
                if (GameState.INSTANCE != null && ((int)gsm.avatar != player.idAvatar || gsm.color != GameState.INSTANCE.GetSlotTeam(slot.slotNumber)))
                {
                    gsm.avatar = (GladiatorAvatarEnum)player.idAvatar;
                    gsm.color = GameState.INSTANCE.GetSlotTeam(slot.slotNumber);
                    gsm.SetProperties();
                    gsm.avatar.UpdateSpriteTileset(gsm, false);
                }
            }
        }

        // Checked every frame, so the command is sent again each frame until the networked name
        // matches the saved name.
        if (PlayerLobby.LOCAL_PLAYERLOBBY != null && (!PlayerLobby.LOCAL_PLAYERLOBBY.playerName.Equals(GameData.SINGLETON.CurrentSave.playerName)))
        {
            PlayerLobby.LOCAL_PLAYERLOBBY.CmdSetPlayerName(GameData.SINGLETON.CurrentSave.playerName);
        }

        // Clients show their ping. The host shows its external IP and fixed port 7777 once lookup
        // succeeds, and "Loading..." until then.
        string statusText = !NetworkServer.active ? NetworkingTools.GetPing() + " ms" : string.Empty;
        if (NetworkServer.active)
        {
            if (GameData.SINGLETON.UpdateExternalIP())
                statusText = "IP: " + GameData.SINGLETON.GetExternalIP() + "\nPort: 7777";
            else
                statusText = "IP: Loading...";


            PHPMasterServerConnect masterserver = GameObject.FindGameObjectWithTag("PHPMasterServer").GetComponent<PHPMasterServerConnect>();

            // In private mode the host does not report master server status. Otherwise it shows
            // registered, retrying or failed, in that order of precedence.
            if (!masterserver.PrivateMode)
            {
                statusText += "\n";

                if (masterserver.IsRegistered)
                {
                    statusText += "<color=\"green\">Connected to Master.</color>\n";
                }
                else if (masterserver.RegistrationLooping)
                {
                    statusText += "Connecting to Master...\n";
                }
                else
                {
                    statusText += "<color=\"red\">Connection failed.</color>\n";
                }
            }
        }

        ping.SetText(statusText);

        // Counts distinct team labels across slots 0 to 3 to name the match type. Each label
        // includes its hex colour, and duplicates are skipped.
        List<string> teamNames = new List<string>();
        for (int i = 0; GameState.INSTANCE != null && i < 4; ++i)
        {
            GladiatorAvatarColorEnum team = (GladiatorAvatarColorEnum)GameState.INSTANCE.GetSlotTeam(i);
            string colorSlot = team.GetTeamColor(1).ColorToHex();
            string teamName = "<color='#" + colorSlot + "'>" + team.GetTeamName() + "</color>";
            if (!teamNames.Contains(teamName))
                teamNames.Add(teamName);
        }

        string matchType = string.Empty;
        // Four distinct teams means every slot is on its own team, so the match is a deathmatch.
        // One team means every slot shares the same team. Otherwise the names are joined: two
        // distinct teams give "A VS B", and three give "A VS B VS C".
        if (teamNames.Count == 4)
        {
            matchType = "Deathmatch";
        }
        else if (teamNames.Count == 1)
        {
            matchType = "Nope!";
        }
        else
        {
            matchType = string.Join(" VS ", teamNames.ToArray());
        }

        modeSelection.transform.FindChild("Selection").GetComponent<Text>().SetText(matchType);
        mapSelection.transform.FindChild("Selection").GetComponent<Text>().SetText(GameState.INSTANCE == null ? "..." : GameState.INSTANCE.MapName);
        // Only the host sees the map selector arrows.
        mapSelection.transform.FindChild("Selecteur").gameObject.SetActive(NetworkServer.active);

        // Clients have the configuration panel hidden every frame, so it cannot stay open on a
        // non-host.
        if (!NetworkServer.active)
        {
            gameConfiguration.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requires a local lobby player. The sound plays before the toggle is sent to PlayerLobby.
    /// </summary>
    public void Ready()
    {
        SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);
        PlayerLobby.LOCAL_PLAYERLOBBY.Ready();
    }

    /// <summary>
    /// dataType is passed through unchanged. True steps the chosen selection forward, and
    /// DecreaseData sends false to step it back.
    /// </summary>
    public void IncreaseData(int dataType)
    {
        SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);
        PlayerLobby.LOCAL_PLAYERLOBBY.CmdSelectData(dataType, true);
    }

    public void DecreaseData(int dataType)
    {
        SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);
        PlayerLobby.LOCAL_PLAYERLOBBY.CmdSelectData(dataType, false);
    }


    /// <summary>
    /// Stored locally in GameData rather than in the networked GameState.
    /// </summary>
    public void UpdateLockstepMode(Toggle toggle)
    {
        GameData.SINGLETON.lockstepMode = toggle.isOn;
    }

    /// <summary>
    /// Wraps in both directions. With 3 maps, id 2 plus 1 gives 3 % 3 = 0. Id 0 minus 1 gives -1 %
    /// 3 = -1 in C#, which is then mapped to 2.
    /// </summary>
    public void ChangeMap(bool increase)
    {
        if (!NetworkServer.active)
            return;

        SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);
        int newMapId = (GameState.INSTANCE.mapId + (increase ? 1 : -1)) % GameData.SINGLETON.mapNames.Length;
        newMapId = newMapId >= 0 ? newMapId : GameData.SINGLETON.mapNames.Length - 1;
        // Writing through the Network setter rather than mapId directly is what shares the choice
        // with connected clients.
        GameState.INSTANCE.NetworkmapId = newMapId;
    }

    /// <summary>
    /// Lets UI events show or hide arbitrary objects, such as the configuration popup.
    /// </summary>
    public void Activate(GameObject go)
    {
        go.SetActive(true);
    }

    public void Desactivate(GameObject go)
    {
        go.SetActive(false);
    }

    /// <summary>
    /// These three callbacks require a live GameState and defer all work to it.
    /// </summary>
    public void ResetGameParameters()
    {
        GameState.INSTANCE.ResetGameParameters();
    }

    public void PrintDifferences()
    {
        GameState.INSTANCE.PrintDifferences();
    }

    public void MemorizeGameParameters()
    {
        GameState.INSTANCE.MemorizeGameParameters();
    }
}
