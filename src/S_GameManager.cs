/*
 * Runs the server-side match loop: each frame Update drives the shared GameState through CREATING,
 * WARMUP, PLAYING and FINISH. In CREATING it waits until every lobby player is ready, regularly
 * broadcasting who is missing and later disconnecting the unready; then WarmUpGame adds bots and
 * hands out start positions, and StartGame and EndGame open and close the timed match. During
 * PLAYING each PlayerData moves through SPAWNING, PLAYING, DEAD and the waiting modes, with
 * SpawnGladiator, SetNextRespawnPosition and CheckPlayerForNewSkills doing the per-player work.
 * The timers built in Start gate the transitions, and FINISH resets the game and returns everyone
 * to the lobby.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Networking;

public class S_GameManager : MonoBehaviour
{
    public GameObject gladiatorPrefab;
    public GameObject botPrefab;

    public List<Vector3> SpawnPositions { get; set; }
    /// <summary>
    /// During the game, spawn points whose nearest gladiator is at this 2D distance or closer are
    /// avoided when another point qualifies; see SetNextRespawnPosition.
    /// </summary>
    public float minimumSpawnDistance = 20;
    /// <summary>
    /// -1 means no start point has been handed out yet; afterwards it is the next index into
    /// SpawnPositions, shared by all start assignments so that players receive consecutive points.
    /// </summary>
    private int spawnIterator = -1;

    /// <summary>
    /// Both waiting timers are used only in the CREATING state.
    /// </summary>
    private GameTimer waitingConnectionTimer;
    private GameTimer waitingUpdateTimer;

    private GameTimer startGameTimer;
    public GameTimer gameTimer;
    public GameTimer EndGameTimer { get; set; }

    private void Awake()
    {
        // Only the server runs the match; on clients this object removes itself.
        if (!NetworkServer.active) Destroy(gameObject);
        SpawnPositions = new List<Vector3>();
    }
    private void Start()
    {
        startGameTimer = new GameTimer(5, false);
        // Match length is gameDuration scaled by ten.
        gameTimer = new GameTimer(GameState.INSTANCE.gameDuration*10, false);
        EndGameTimer = new GameTimer(17, false);
        waitingUpdateTimer = new GameTimer(1, false);
        waitingConnectionTimer = new GameTimer(20, false);
    }

    private void Update()
    {
        // Queried once per frame and reused by both the per-player loop and the victory check in
        // PLAYING.
        var players = GameObject.FindGameObjectsWithTag("Player");
        switch (GameState.INSTANCE.State)
        {
            case GameStateEnum.CREATING:
                GameState.INSTANCE.NetworktimeLeftBeforeStart = startGameTimer.GetDelay();
                // Both waiting timers start on the first CREATING frame and keep running until
                // everyone is ready.
                if (!waitingUpdateTimer.IsPlaying()) waitingUpdateTimer.Start();
                if (!waitingConnectionTimer.IsPlaying()) waitingConnectionTimer.Start();

                var allPlayer = GameObject.FindGameObjectsWithTag("Player").Select(go => go.GetComponent<PlayerData>()).ToArray();
                var lobbyPlayers = GameObject.FindGameObjectsWithTag("LobbyPlayer");
                // Readiness is judged by count only: warm-up begins once the number of LobbyPlayer
                // objects equals the number of ready Player objects, for example 3 and 3. With
                // zero of both it also proceeds.
                if (lobbyPlayers.Length == allPlayer.Where(data => data.PlayerNetwork.playerReady).Count())
                {
                    waitingUpdateTimer.Stop();
                    waitingConnectionTimer.Stop();
                    WarmUpGame();
                }
                else
                {
                    // Each time the short update timer runs out it is reset, and the names of the
                    // unready players are joined with ", " and sent through a player's RPC.
                    if (waitingUpdateTimer.IsDone())
                    {
                        waitingUpdateTimer.Reset();
                        var notReady = allPlayer.Where(data => !data.PlayerNetwork.playerReady).Select(data => data.playerName).ToArray();
                        var missings = string.Join(", ", notReady);
                        // The RPC goes out from the first player object and is skipped when there
                        // are no players.
                        if (allPlayer.Length > 0) allPlayer[0].PlayerNetwork.RpcWaitingPlayers(missings);
                    }
                    // When the connection timer runs out, every player who is still unready is
                    // disconnected; the timer is reset, so this repeats each period while anyone
                    // remains unready.
                    if (waitingConnectionTimer.IsDone())
                    {
                        waitingConnectionTimer.Reset();
                        foreach (var data in allPlayer)
                        {
                            if (!data.PlayerNetwork.playerReady)
                            {
                                data.GetComponent<NetworkIdentity>().connectionToClient.Disconnect();
                            }
                        }
                    }

                }
                break;
            case GameStateEnum.WARMUP:
                // During warm-up clients see the remaining start countdown; when it ends,
                // StartGame switches to PLAYING.
                GameState.INSTANCE.NetworktimeLeftBeforeStart = startGameTimer.GetTimeleft();
                if (startGameTimer.IsDone())
                {
                    StartGame();
                }
                break;
            case GameStateEnum.PLAYING:
                foreach (var go in players)
                {
                    var data = go.GetComponent<PlayerData>();

                    // A playing player whose gladiator object is gone is treated as dead in this
                    // same frame.
                    if(data.PlayerMode == PlayerMode.PLAYING && data.CurrentGladiator == null)
                    {
                        data.PlayerMode = PlayerMode.DEAD;
                    }

                    switch (data.PlayerMode)
                    {
                        case PlayerMode.SPAWNING:
                            // Spawning takes a single frame: the gladiator is created and the mode
                            // becomes PLAYING immediately.
                            SpawnGladiator(data);
                            data.PlayerMode = PlayerMode.PLAYING;
                            break;
                        case PlayerMode.DEAD:
                            // Death restarts the respawn countdown and rolls skill offers;
                            // CheckPlayerForNewSkills always leaves a waiting or choosing mode, so
                            // this runs once per death.
                            data.RespawnTime.Reset();
                            data.RespawnTime.Start();
                            CheckPlayerForNewSkills(data);
                            break;
                        case PlayerMode.WAITING_FOR_SPAWN_WITHSKILLS:
                        case PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS:
                            // In respawn mode 1, teamref takes the team of the first living
                            // player, and any living player on another team sets cancelRespawn.
                            if (GameState.INSTANCE.respawnMode == 1)
                            {
                                //attend que tous le monde soit mort pour dire de respawn
                                var teamref = -1;
                                var cancelRespawn = false;
                                foreach (var otherPlayer in players)
                                {
                                    var otherData = otherPlayer.GetComponent<PlayerData>();
                                    if (otherData.PlayerMode == PlayerMode.PLAYING)
                                    {
                                        if (teamref < 0 || teamref == otherData.playerTeam)
                                        {
                                            teamref = otherData.playerTeam;
                                        } else
                                        {
                                            cancelRespawn = true;
                                        }
                                    }
                                }
                                // While two or more teams still have living players, the countdown
                                // is held stopped and reset, so it only starts counting once a
                                // single team remains.
                                if (cancelRespawn)
                                {
                                    data.RespawnTime.Stop();
                                    data.RespawnTime.Reset();
                                } else
                                {
                                    // Once one team or nobody is alive, power-ups are
                                    // force-spawned and the countdown runs; this branch repeats
                                    // every frame until the player goes to SPAWNING.
                                    PowerUpSpawner.ForceSpawnAll();
                                    data.RespawnTime.Start();
                                    if (data.RespawnTime.IsDone())
                                    {
                                        data.RespawnTime.Stop();
                                        data.PlayerMode = PlayerMode.SPAWNING;
                                    }
                                }
                            } else
                            {
                                // In the other respawn modes, the countdown started at death
                                // simply runs out.
                                if (data.RespawnTime.IsDone())
                                {
                                    data.RespawnTime.Stop();
                                    data.PlayerMode = PlayerMode.SPAWNING;
                                }
                            }
                            break;
                    }
                }
                //check victory
                int teamAnchor = -1;
                // teamAnchor is the first player's team and winnerTeam the first different team
                // found; winnerTeam stays -1 when every Player object shares one team.
                int winnerTeam = -1;
                foreach (var go in players)
                {
                    var data = go.GetComponent<PlayerData>();
                    if(teamAnchor < 0)
                    {
                        teamAnchor = data.playerTeam;
                    }

                    if(winnerTeam < 0 && teamAnchor != data.playerTeam)
                    {
                        winnerTeam = data.playerTeam;
                    }
                }
                // The match ends when time is up, one or no player object remains, or no second
                // team exists. Team membership counts here, not whether a player is alive: teams
                // 0, 0, 1 give anchor 0 and winner 1, so play continues.
                if (gameTimer.IsDone() || players.Count() <= 1 || teamAnchor < 0 || winnerTeam < 0 || teamAnchor == winnerTeam)
                {
                    EndGame();
                }

                GameState.INSTANCE.SetGameTimleft(gameTimer.GetTimeleft());
                break;
            case GameStateEnum.FINISH:
                // The IsPlaying check lets the return to the lobby happen once, because the timer
                // is stopped in the same step and later FINISH frames skip this block.
                if (EndGameTimer.IsDone() && EndGameTimer.IsPlaying())
                {
                    EndGameTimer.Stop();
                    GameState.INSTANCE.ResetGame();
                    // Expects the active network manager to be a NetworkLobbyManager; the cast
                    // throws otherwise.
                    var manager = (NetworkLobbyManager)NetworkManager.singleton;
                    manager.SendReturnToLobby();
                }

                break;
        }
    }

    /// <summary>
    /// With start true, points are handed out round-robin from a random first index, so N players
    /// on N points get distinct points; with start false, the point is chosen by distance to
    /// existing gladiators. Expects SpawnPositions to hold at least one point.
    /// </summary>
    void SetNextRespawnPosition(PlayerData data, bool start)
    {
        if (start) {
            //set at start
            if (spawnIterator < 0)
            {
                spawnIterator = UnityEngine.Random.Range(0, SpawnPositions.Count);
            }
            data.NetworknextRespawnPosition = SpawnPositions[spawnIterator];
            // Wraps the shared cursor: with 4 points and a first index of 2, successive calls give
            // 2, 3, 0, 1.
            spawnIterator = (spawnIterator + 1) % SpawnPositions.Count;
        }else
        {
            //set during game
            var locations = GameObject.FindGameObjectsWithTag("Gladiator");
            // Each entry ends as the distance from that spawn point to its nearest gladiator, or
            // float.MaxValue when no gladiator exists.
            var distances = new List<float>(SpawnPositions.Count);
            for(var i = 0; i < SpawnPositions.Count; i++)
            {
                distances.Add(float.MaxValue);
            }

            foreach (var loc in locations)
            {
                // Objects tagged Gladiator that lack a Gladiator component are ignored.
                if(loc.GetComponent<Gladiator>() == null)
                {
                    continue;
                }
                for(var i = 0; i < SpawnPositions.Count; i++)
                {
                    // Both positions are reduced to Vector2, so height is ignored.
                    var pos = (Vector2)SpawnPositions[i];
                    var d = Vector2.Distance(pos, loc.transform.position.ToVector2());
                    distances[i] = (d < distances[i]) ? d : distances[i];
                }
            }

            var index = -1;

            //choose the nearest spawnpoint that is further than the minimum distance from every gladiator
            var filtered = distances.Select((d, i) => new IndexedValue<float, int>(d, i)).Where(d => d.distance > minimumSpawnDistance).ToList();
            if(filtered.Count > 0)
            {
                index = filtered.OrderBy(d => d.distance).FirstOrDefault().key;
            } else
            {
                //all nearby, find the farest point if exists
                index = distances.Select((d, i) => new IndexedValue<float, int>(d, i)).Where(d => Mathf.Abs(d.distance - distances.Max()) < 0.001f).FirstOrDefault().key;
            }
            // When every point is within the minimum, the first point with the largest
            // nearest-gladiator distance is used, so [5, 12, 8] gives index 1.
            data.NetworknextRespawnPosition = SpawnPositions[index];
        }
    }
    /// <summary>
    /// Does nothing while the player still owns a gladiator. A zero nextRespawnPosition means no
    /// point is reserved, so a mid-game point is chosen; start points from WarmUpGame are used on
    /// the first spawn.
    /// </summary>
    void SpawnGladiator(PlayerData data)
    {
        if (data.CurrentGladiator == null)
        {
            if (data.nextRespawnPosition == Vector3.zero)
            {
                SetNextRespawnPosition(data, false);
            }
            var spawnPosition = data.nextRespawnPosition;
            // Cleared after use so the next respawn picks a fresh point based on where gladiators
            // are at that time.
            data.NetworknextRespawnPosition = Vector3.zero;
            
            var gladiatorObject = (GameObject)Instantiate(gladiatorPrefab, spawnPosition, Quaternion.identity);
            // The owner's playerId is set before NetworkServer.Spawn is called.
            gladiatorObject.GetComponent<Gladiator>().IdPlayer = data.playerId;
            data.CurrentGladiator = gladiatorObject;

            NetworkServer.Spawn(gladiatorObject);
            // The AIView child is removed for human players and enabled for bots, and its
            // Sight2DListener is told which gladiator it belongs to.
            var aiViewObject = gladiatorObject.transform.FindChild("AIView");
            if (data.IsPlayer)
            {
                Destroy(aiViewObject.gameObject);
            }
            else
            {
                aiViewObject.gameObject.SetActive(true);
                var listerner = aiViewObject.GetComponent<Sight2DListener>();
                listerner.Author = gladiatorObject;
            }
        }
    }

    /// <summary>
    /// Creates a bot for each slot that GameState marks as a bot, configured with its slot index
    /// and team, then gives every player and bot a start point and starts the start countdown.
    /// </summary>
    void WarmUpGame()
    {
        var allplayer = new List<GameObject>();
        allplayer.AddRange(GameObject.FindGameObjectsWithTag("Player"));

        var slots = GameState.INSTANCE.GetSlotStates();
        for(var k = 0; k < slots.Count; k++)
        {
            if (GameState.INSTANCE.isSlotBot(k)) {
                var bot = (GameObject)Instantiate(botPrefab);
                var dataBot = bot.GetComponent<PlayerData>();
                
                dataBot.ApplyBotConfiguration(k, GameState.INSTANCE.GetSlotTeam(k));
                NetworkServer.Spawn(bot);
                allplayer.Add(bot);
            }
        }

        for (int i = 0; i < allplayer.Count; i++)
        {
            var data = allplayer[i].GetComponent<PlayerData>();

            // Reserving start points here means the first SpawnGladiator after StartGame uses them
            // instead of the distance-based choice.
            SetNextRespawnPosition(data, true);

            data.PlayerMode = PlayerMode.WAITING_AT_START;
        }
        startGameTimer.Start();
        GameState.INSTANCE.State = GameStateEnum.WARMUP;
    }
    /// <summary>
    /// Each Player object is set to SPAWNING, so the next PLAYING frame creates all gladiators, and
    /// the skill timer counts from now, so no offers come before the first delay has passed.
    /// </summary>
    void StartGame()
    {
        startGameTimer.Stop();
        GameState.INSTANCE.NetworktimeLeftBeforeStart = 0;

        var allplayer = new List<GameObject>();
        allplayer.AddRange(GameObject.FindGameObjectsWithTag("Player"));
        
        for (int i = 0; i < allplayer.Count; i++)
        {
            var data = allplayer[i].GetComponent<PlayerData>();

            data.PlayerMode = PlayerMode.SPAWNING;
            data.LastTimePickupSkills = Time.realtimeSinceStartup;
            data.Reset();
        }
        gameTimer.Start();
        GameState.INSTANCE.State = GameStateEnum.PLAYING;
    }

    /// <summary>
    /// Freezes living gladiators by disabling movement and turning off shooting for both shoot
    /// flags, marks everyone STOP, then starts the end timer that FINISH waits on.
    /// </summary>
    void EndGame()
    {
        gameTimer.Stop();
        var players = GameObject.FindGameObjectsWithTag("Player");
        foreach (var go in players)
        {
            var data = go.GetComponent<PlayerData>();
            if (data.CurrentGladiator != null)
            {
                data.CurrentGladiator.GetComponent<MovementMotor2DOrtho>().enabled = false;
                data.CurrentGladiator.GetComponent<Gladiator>().SetShootMode(false, false);
                data.CurrentGladiator.GetComponent<Gladiator>().SetShootMode(false, true);
            }
            data.PlayerMode = PlayerMode.STOP;
        }
       
        GameState.INSTANCE.State = GameStateEnum.FINISH;
        EndGameTimer.Start();
    }
    /// <summary>
    /// Returns the wait between skill offers, which works out to 560 divided by skillSpeedRatio: a
    /// ratio of 20 gives 28 and a ratio of 10 gives 56. Ratios below 0.2 return float.MaxValue, so
    /// offers never come.
    /// </summary>
    public static float GetDelayBetweenCompetences()
    {
        //allow disable upgrades on skill ratio == 0
        if (GameState.INSTANCE.skillSpeedRatio * 5 < 1)//skillSlider
        {
            return float.MaxValue;
        }
        return (28) / (GameState.INSTANCE.skillSpeedRatio / 20);//skillSlider
    }

    /// <summary>
    /// After a death, decides whether the player gets a skill offer and which two skills. The
    /// results are the mode (CHOOSING_SKILLS or WAITING_FOR_SPAWN_WITHOUTSKILLS), the master-mode
    /// flag and two "branch_key" strings.
    /// </summary>
    void CheckPlayerForNewSkills(PlayerData data)
    {
        data.PlayerMode = PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS;

        var maxskilltotake = 3;
        int c1branch, c2branch;
        int c1;
        int c2;
        c1 = c2 = -1;

        //init data for nextSpawn
        data.NetworknextSkillMasterMode = false;

        //did the player chose a skill, how many ? how many typedetail he has ?
        int nbSkill, nbTypeDetail;
        // nbSkill counts all chosen skills across branches, and nbTypeDetail counts those already
        // using their super value.
        nbSkill = nbTypeDetail = 0;
        foreach(var dicSkill in data.ChosenSkillsList)
        {
            nbSkill += dicSkill.Count();
            nbTypeDetail += dicSkill.Where(kvp => kvp.Value.UseSuperValue).Count();

        }

        // Players without a specialization wait only three quarters of the normal delay.
        var isNoob = data.Specialization == SpecializationEnum.NONE;

        //logic for players that begins to acquire a lot of skills
        //we want player in the middle of progression to have harder time against begginer,
        //to promote competition between them

        var hasEnoughSkills = nbSkill >= 3;//skillpoints
        var yourScore = data.score;
        var totalScore = 0f;

        var players = GameObject.FindGameObjectsWithTag("Player");
        foreach (var go in players)
        {
            var pdata = go.GetComponent<PlayerData>();
            totalScore += pdata.score;
        }

        //ratio score du joueur
        var scoreRatio = (totalScore > 0) ? yourScore / totalScore : 0;

        // No offer is made when the player is the clear leader (at least 400 total points, over
        // half of them, three or more skills) or the delay since the last pickup hasn't passed.
        // With a delay of 28, a player without a specialization who picked at time 100 gets
        // nothing before 121.
        if ((totalScore >= 400 && scoreRatio > 0.5f && hasEnoughSkills)
            || data.LastTimePickupSkills + GetDelayBetweenCompetences() * ((isNoob)?0.75f:1)> Time.realtimeSinceStartup)
        {
            //pas de changement
            data.PlayerMode = PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS;
            return;
        }

        // Players far behind, under an eighth of a total of 400 or more, with enough skills get
        // master mode when plain skills outnumber upgraded ones by more than one: 5 skills with 1
        // upgraded gives 2 < 4.
        if (totalScore >= 400 && scoreRatio < 0.125f)
        {
            if (hasEnoughSkills)
            {

                //if current branchroll found, set special branchroll and skip
                if (nbTypeDetail + 1 < nbSkill - nbTypeDetail) //+1 pour ce mettre à la place de la current
                {
                    data.NetworknextSkillMasterMode = true;
                }
            }
        }

        data.PlayerMode = PlayerMode.CHOOSING_SKILLS;
        //use to forceSkillbranch for debug !!
        var branches = SpecializationEnum_Extension.GetSkillBranchs(data.Specialization);
        
        // On the first offer the two default branches of the specialization are used, or the
        // forced branch for both. c1 and c2 are drawn from 0 to Count-1, and on a match c2 moves
        // to the next value: a count of 4 with both at 3 gives c2 = 0.
        if (nbSkill == 0)
        {
            c1branch = (GameState.INSTANCE.forcedSkillBranch < 0)?branches[0] :GameState.INSTANCE.forcedSkillBranch;
            c2branch = (GameState.INSTANCE.forcedSkillBranch < 0) ? branches[1] : GameState.INSTANCE.forcedSkillBranch;
            c1 = UnityEngine.Random.Range(0, data.UnchosenSkillsList[c1branch].Count);
            c2 = UnityEngine.Random.Range(0, data.UnchosenSkillsList[c2branch].Count);
            if (c2 == c1) c2 = (c2 + 1) % data.UnchosenSkillsList[c2branch].Count;
        }
        else
        {
            c1branch = (GameState.INSTANCE.forcedSkillBranch < 0) ? branches[UnityEngine.Random.Range(0, branches.Length)] : GameState.INSTANCE.forcedSkillBranch;
            //pickup a skill not only the modifier
            var nbSkillChosenInBranch = GameData.SKILL_LIST[c1branch].Count - data.UnchosenSkillsList[c1branch].Count;
            //force swap branch to hard if alot of skills picked like 3 for 4 possibilities
            if (!isNoob)
            {
                // A specialized player with 3 or more skills, over 85% of them in this branch, is
                // moved to another of three branches. Range(1, 3) adds 1 or 2, so branch 2 plus 1
                // wraps to 0.
                if (hasEnoughSkills && ((float) nbSkillChosenInBranch / nbSkill) > (0.85f))
                {
                    //take another branch
                    c1branch = (c1branch + UnityEngine.Random.Range(1, maxskilltotake)) % maxskilltotake;
                }
            }
            //take next branch not empty
            for(var iter = 0; iter < data.UnchosenSkillsList.Length && data.UnchosenSkillsList[c1branch].Count <= 0; c1branch = (c1branch+1)%(data.UnchosenSkillsList.Length), iter++);

            // The preceding loop steps forward at most once per branch to the first one with
            // unchosen skills; if none are left anywhere, no offer is made.
            if (data.UnchosenSkillsList[c1branch].Count <= 0) {
                data.PlayerMode = PlayerMode.WAITING_FOR_SPAWN_WITHOUTSKILLS;
                return;
            }
            // The second branch is drawn from all branch lists, not only the specialization's,
            // then advanced to one that is non-empty and differs from the first. If that fails it
            // falls back to the first branch, which is known to be non-empty.
            c2branch = (GameState.INSTANCE.forcedSkillBranch < 0)? UnityEngine.Random.Range(0, data.UnchosenSkillsList.Length) : GameState.INSTANCE.forcedSkillBranch;
            //take next branch not empty
            if (GameState.INSTANCE.forcedSkillBranch < 0)
            {
                for (var iter = 0; iter < data.UnchosenSkillsList.Length && (data.UnchosenSkillsList[c2branch].Count <= 0 || c2branch == c1branch); c2branch = (c2branch+1)%(data.UnchosenSkillsList.Length), iter++) ;
            }
            if (data.UnchosenSkillsList[c2branch].Count <= 0) c2branch = c1branch;

            // The master roll runs only when nextSkillMasterMode is unset. Its chance is 25 points
            // per skill beyond two, minus 100 per upgraded skill, capped at 75: 4 skills with none
            // upgraded gives 50, and 6 with one upgraded gives 0. On success c1 becomes a chosen,
            // not yet upgraded skill.
            if (hasEnoughSkills && !data.nextSkillMasterMode)
            {
                var limite = nbSkill - 2 - nbTypeDetail * 4;
                //on limite à 75% de chance
                var chance = 25f * limite;
                if (chance > 75) chance = 75;
                if (UnityEngine.Random.Range(0, 100) < chance)//25% par bonus de skillpoints - incompétence
                {
                    //take a random branch
                    var randomBranch = branches[UnityEngine.Random.Range(0, branches.Length)];
                    //look for another one if the random branch doesnt have a masterbranch that is unchosen
                    for (var cpt = 0;
                        cpt < branches.Length &&
                        data.ChosenSkillsList[randomBranch].Where(e => !e.Value.UseSuperValue).Count() <= 0; randomBranch= (randomBranch+1)%branches.Length, cpt++) ;

                    // If the probe found no branch with such a skill, specialBranch is empty and
                    // the roll changes nothing.
                    var specialBranch = data.ChosenSkillsList[randomBranch].Where(e => !e.Value.UseSuperValue).ToArray();
                    if (specialBranch.Length > 0)
                    {
                        c1branch = randomBranch;
                        var specialskill = specialBranch.ElementAt(UnityEngine.Random.Range(0, specialBranch.Length));
                        c1 = specialskill.Key;

                        //mastermode on
                        data.NetworknextSkillMasterMode = true;
                    }
                }
            }

            //load after brachroll for c1 since its the uppperadapted one
            if (c1 < 0)
            {
                // Unless the master roll already chose it, c1 is a random unchosen skill key from
                // the first branch.
                var randomskillc1 = data.UnchosenSkillsList[c1branch].ElementAt(UnityEngine.Random.Range(0, data.UnchosenSkillsList[c1branch].Count));
                c1 = randomskillc1.Key;
            }
            var c2randompos = UnityEngine.Random.Range(0, data.UnchosenSkillsList[c2branch].Count);
            var c2random = data.UnchosenSkillsList[c2branch].ElementAt(c2randompos);
            c2 = c2random.Key;

            //comparing branch because it could be the first branch locked on 25% chance
            if (c1 == c2 && c2branch == c1branch)
            {
                // When both offers come from the same branch with the same key, c2 takes the next
                // entry, wrapping to the start of the list.
                c2 = data.UnchosenSkillsList[c2branch].ElementAt((c2randompos+1)% data.UnchosenSkillsList[c1branch].Count).Key;
            }
        }
        // Offers are sent as "branch_key", so branch 1 with skill 3 gives "1_3".
        data.NetworknextSkillContener1 = c1branch + "_" + c1;
        data.NetworknextSkillContener2 = c2branch + "_" + c2;
    }

}

/// <summary>
/// Pairs a value with its position, so the LINQ filtering and sorting of spawn distances keep track
/// of the original index.
/// </summary>
struct IndexedValue<X,Y>{
    public X distance;
    public Y key;

    public IndexedValue(X d, Y k)
    {
        distance = d;
        key = k;
    }
}
