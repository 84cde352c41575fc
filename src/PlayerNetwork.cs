using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Beside PlayerData: sends the local player's input to the server, and carries the messages the
/// server sends to this player's client (sounds, texts, camera and hurt feedback).
/// </summary>
[NetworkSettings(channel = 0)]
public class PlayerNetwork : NetworkBehaviour
{
    [SyncVar]
    public bool playerReady;

    // Set by the client when it has lost its gladiator; sent once with the next input.
    public bool suicide;

    PlayerData playerData;

    InputStateEnum lastInputState;
    Vector2 lastAim;
    GameObject lastGladiator;

    void Awake()
    {
        playerData = GetComponent<PlayerData>();
    }

    void Update()
    {
        if (!isLocalPlayer)
            return;

        Gladiator gladiator = (playerData.CurrentGladiator != null ? playerData.CurrentGladiator.GetComponent<Gladiator>() : null);
        InputStateEnum state = InputStateEnum.NONE;
        Vector2 aim = playerData.CurrentAim;

        if (suicide)
        {
            state |= InputStateEnum.Suicide;
            suicide = false;
        }

        if (gladiator != null)
        {
            if (Input.GetAxis("Horizontal") <= -0.01f)
                state |= InputStateEnum.Moving_Left;
            if (Input.GetAxis("Horizontal") >= 0.01f)
                state |= InputStateEnum.Moving_Right;
            if (Input.GetAxis("Vertical") >= 0.01f)
                state |= InputStateEnum.Moving_Up;
            if (Input.GetAxis("Vertical") <= -0.01f)
                state |= InputStateEnum.Moving_Down;
            if (Input.GetButtonDown("Dash"))
                state |= InputStateEnum.Moving_Jump;
            if (Input.GetButton("Fire1"))
                state |= InputStateEnum.Shoot_Primary;
            if (Input.GetButton("Fire2"))
                state |= InputStateEnum.Shoot_Secondary;

            // Aim from the gladiator towards the mouse in the world.
            Vector2 toMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition).ToVector2() - gladiator.transform.position.ToVector2();
            if (toMouse.sqrMagnitude > 0.0001f)
                aim = toMouse.normalized;
        }

        // Only changes are sent; a new gladiator gets the held input again.
        if (state == lastInputState && (aim - lastAim).sqrMagnitude < 0.000001f && playerData.CurrentGladiator == lastGladiator)
            return;
        lastInputState = state;
        lastAim = aim;
        lastGladiator = playerData.CurrentGladiator;

        // A remote client predicts its own movement, dash and shooting animation.
        if (!isServer && gladiator != null)
            ApplyInput(gladiator, state);
        CmdInput(state, aim);
    }

    void ApplyInput(Gladiator gladiator, InputStateEnum state)
    {
        if (playerData.PlayerMode != PlayerMode.PLAYING)
            return;

        float x = ((state & InputStateEnum.Moving_Right) != 0 ? 1f : 0f) - ((state & InputStateEnum.Moving_Left) != 0 ? 1f : 0f);
        float y = ((state & InputStateEnum.Moving_Up) != 0 ? 1f : 0f) - ((state & InputStateEnum.Moving_Down) != 0 ? 1f : 0f);
        gladiator.CurrentDirection = new Vector3(x, y, 0f);
        gladiator.SetShootMode((state & InputStateEnum.Shoot_Primary) != 0, false);
        gladiator.SetShootMode((state & InputStateEnum.Shoot_Secondary) != 0, true);
        if ((state & InputStateEnum.Moving_Jump) != 0)
            gladiator.Jump();
    }

    [Command]
    void CmdInput(InputStateEnum state, Vector2 aim)
    {
        playerData.CurrentAim = aim;

        // The client has no gladiator: the server's one, if any, dies so both agree again.
        if ((state & InputStateEnum.Suicide) != 0 && playerData.CurrentGladiator != null)
            playerData.CurrentGladiator.GetComponent<Health>().ForceKillAndDead(null);

        if (playerData.CurrentGladiator != null)
            ApplyInput(playerData.CurrentGladiator.GetComponent<Gladiator>(), state);
    }

    public void SetPlayerReady(bool ready)
    {
        if (playerReady != ready)
            CmdSetPlayerReady(ready);
    }

    [Command]
    void CmdSetPlayerReady(bool ready)
    {
        playerReady = ready;
    }

    /// <summary>
    /// Answers the skill offer: 1 takes the left skill, 2 the right one, anything else none.
    /// </summary>
    public void TakeSkill(int choice)
    {
        CmdTakeSkill(choice);
    }

    [Command]
    void CmdTakeSkill(int choice)
    {
        if (playerData.PlayerMode != PlayerMode.CHOOSING_SKILLS)
            return;

        if (choice != 1 && choice != 2)
        {
            playerData.PlayerMode = PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS;
            return;
        }

        int branch = (choice == 1 ? playerData.NextSkillBrancheId1 : playerData.NextSkillBrancheId2);
        int id = (choice == 1 ? playerData.NextSkillId1 : playerData.NextSkillId2);
        // Only the left offer can be the super version.
        bool masterMode = (choice == 1 && playerData.nextSkillMasterMode);

        DTCModifierContainer skill;
        if (playerData.UnchosenSkillsList[branch].TryGetValue(id, out skill))
        {
            playerData.UnchosenSkillsList[branch].Remove(id);
            playerData.ChosenSkillsList[branch].Add(id, skill);
            // Started with the others when the next gladiator spawns.
            GetComponent<ModifierSystem>().AddModifier(skill.Modifier, false);
        }
        else
        {
            skill = playerData.ChosenSkillsList[branch][id];
        }
        if (masterMode)
            skill.UseSuperValue = true;
        RpcShowSkill(branch, id, skill.UseSuperValue);

        playerData.nbSkills++;
        playerData.LastTimePickupSkills = Time.realtimeSinceStartup;
        playerData.PlayerMode = PlayerMode.WAITING_FOR_SPAWN_WITHSKILLS;
    }

    #region Client RPC
    /// <summary>
    /// Adds the skill just taken to the owner's skill bar.
    /// </summary>
    [ClientRpc]
    void RpcShowSkill(int branch, int id, bool super)
    {
        if (!isLocalPlayer)
            return;
        C_GameManager manager = FindObjectOfType<C_GameManager>();
        if (manager != null)
            manager.AddSkillSprite(GameData.SKILL_LIST[branch][id].Sprite, super);
    }

    [ClientRpc]
    public void RpcWaitingPlayers(string missingPlayers)
    {
        Debug.Log("Waiting for players: " + missingPlayers);
    }

    /// <summary>
    /// Marks a gladiator on the radar, for every client or only for this player's client.
    /// </summary>
    [ClientRpc]
    public void RpcNotifyGladiator(GameObject gladiator, float duration, bool onlyThisPlayer)
    {
        if ((onlyThisPlayer && !isLocalPlayer) || gladiator == null)
            return;
        RadarUI.INSTANCE.NotifyGladiator(gladiator.GetComponent<Gladiator>(), duration, true);
    }

    [ClientRpc]
    public void RpcPlayGlobalGameSound(int sound, float volume)
    {
        if (!isLocalPlayer)
            return;
        SoundsData.INSTANCE.PlayGameSound((SoundsGame_Enum)sound, null, volume);
    }

    [ClientRpc]
    public void RpcPlayGameSound(SoundsGame_Enum sound, Vector3 position, float volume)
    {
        if (!isLocalPlayer)
            return;
        SoundsData.INSTANCE.PlayGameSound(sound, position, volume);
    }

    [ClientRpc]
    public void RpcPowerupFloatingText(int power, Vector3 position)
    {
        if (!isLocalPlayer)
            return;
        ShowFloatingText(((PowerUpEnum)power).GetName().ToUpper(), position, 1f, 2f, Color.white);
    }

    [ClientRpc]
    public void RpcFloatingText(string text, Vector3 position, float scale, float delay, Color color)
    {
        if (!isLocalPlayer)
            return;
        ShowFloatingText(text, position, scale, delay, color);
    }

    void ShowFloatingText(string text, Vector3 position, float scale, float delay, Color color)
    {
        GameObject go = (GameObject)Instantiate(GameData.SINGLETON.FloattingTextPrefab, position, Quaternion.identity);
        go.transform.localScale = go.transform.localScale * scale;
        go.GetComponent<FloatingText>().delay = delay;
        TextMesh mesh = go.GetComponent<TextMesh>();
        mesh.text = text;
        mesh.color = color;
    }

    [ClientRpc]
    public void RpcScreenShake(Vector2 force, float delay)
    {
        if (!isLocalPlayer)
            return;
        StartCoroutine(ScreenShake(force, delay));
    }

    IEnumerator ScreenShake(Vector2 force, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        Camera.main.GetComponent<CameraPlayer>().CurrentShake = force;
    }

    /// <summary>
    /// Puts the burning effect on a target; a target already burning keeps the one it shows.
    /// </summary>
    [ClientRpc]
    public void RpcBurningEffect(GameObject target, bool alreadyBurning)
    {
        if (target == null)
            return;
        if (alreadyBurning && target.transform.FindChild("BurningEffect") != null)
            return;
        GameObject effect = (GameObject)Instantiate(GameData.SINGLETON.BurningEffectPrefab, target.transform.position, Quaternion.identity);
        effect.name = "BurningEffect";
        effect.transform.SetParent(target.transform, true);
    }

    [ClientRpc]
    public void RpcGladiatorShootAnim(float shootDelay, bool secondary)
    {
        // Outside lockstep a remote client already animates its own simulated shots.
        if (playerData.CurrentGladiator == null || (!NetworkServer.active && !GameData.SINGLETON.lockstepMode))
            return;
        playerData.CurrentGladiator.GetComponent<Gladiator>().spriteManager.OnShoot(shootDelay, secondary);
    }

    [ClientRpc]
    public void RpcPushPlayer(Vector2 force)
    {
        // The server has applied the push already; the owner's client predicts it.
        if (NetworkServer.active || !isLocalPlayer || playerData.CurrentGladiator == null)
            return;
        playerData.CurrentGladiator.GetComponent<Force2DSimulation>().AddForce(force, 0.5f);
    }

    [ClientRpc]
    public void RpcGameMessage(string message, bool scoreMessage, bool dead)
    {
        if (!isLocalPlayer)
            return;
        if (scoreMessage)
            GameMessage.INSTANCE.AddScoreMessage(message, dead ? GameMessageType_Enum.DEAD : GameMessageType_Enum.NORMAL);
        else
            GameMessage.INSTANCE.AddSystemMessage(message);
    }

    /// <summary>
    /// Tells this player it killed someone (kill true, with the score share given) or died.
    /// </summary>
    [ClientRpc]
    public void RpcKillNotify(bool kill, int given)
    {
        if (!isLocalPlayer || !kill)
            return;
        C_GameManager manager = FindObjectOfType<C_GameManager>();
        if (manager != null)
            manager.SetKillEffect();
        SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.GLADIATOR_ONKILL, null, 1f);
    }

    [ClientRpc]
    public void RpcGladiatorRegenHeal(bool regenStart)
    {
        if (playerData.CurrentGladiator == null)
            return;
        playerData.CurrentGladiator.GetComponent<Gladiator>().spriteManager.PlayHeal();
        if (regenStart && isLocalPlayer)
            SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONHEAL, null, 1f);
    }

    /// <summary>
    /// This player's gladiator was hurt: every client shows it, the victim's screen bleeds and the
    /// attacker's cursor marks the hit. power is the damage over the maximum health.
    /// </summary>
    [ClientRpc]
    public void RpcGladiatorHurt(int attackerPlayerId, float power)
    {
        if (playerData.CurrentGladiator != null)
        {
            GladiatorSpriteManager spriteManager = playerData.CurrentGladiator.GetComponent<Gladiator>().spriteManager;
            spriteManager.OnHurt();
            spriteManager.Flash(attackerPlayerId, playerData.playerId);
        }

        if (isLocalPlayer)
        {
            BloodScreen bloodScreen = FindObjectOfType<BloodScreen>();
            if (bloodScreen != null)
                bloodScreen.Execute(Mathf.Clamp(power, 0.25f, 1f));
            SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONHURT, null, 1f);
        }
        else if (PlayerData.LOCAL_PLAYERDATA != null && PlayerData.LOCAL_PLAYERDATA.playerId == attackerPlayerId)
        {
            ArmeChauffeUI hitMarker = FindObjectOfType<ArmeChauffeUI>();
            if (hitMarker != null)
                hitMarker.ShowHit();
            SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.PLAYER_ONENEMYHIT, null, 1f);
        }
    }
    #endregion
}
