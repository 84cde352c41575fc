/*
 * Runs one bot player as a behavior tree of conditions and actions. Each tick starts by clearing
 * per-tick flags. It then either picks a skill, or, while playing on the server, runs three stages
 * in order. The objective stage chooses and paths to a target, the combat stage shoots,
 * repositions or flees toward loot, and the secondary stage grabs a visible bonus or dashes. The
 * stages share the target fields and a set of GameTimer reaction delays. Most decisions wait for a
 * timer to finish, then roll once against currentProbability and keep that roll until the timer
 * restarts. OnHurt lets incoming damage redirect the targets.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading;

public class AIRule : IAIRule
{
	// Cache
	private PlayerData playerData;
	private Pathfinding2D pathfinding;

	// Gladiator
	private float distanceBase = 4.5f;
	private float distanceRand = 2f;
	/// <summary>
	/// Preferred distance to the main target. Combat advances only while the bot is farther than
	/// distanceTarget + distanceMarge.
	/// </summary>
	private float distanceTarget;
	private float distanceMarge = 2f;

	// Timer
	private GameTimer pathfindingTimer;

	// Path
	private Vector2 memoPosition;
	private GameTimer forceResetPathTimer;
	/// <summary>
	/// Counts stall timeouts in a row. It is cleared only when a path is built successfully.
	/// </summary>
	private int countResetPosition;

	// Personnality
	private float baseLevelPenalty = 10f;
	/// <summary>
	/// Personality scale compared with baseLevelPenalty. A higher value raises inaccuracy and
	/// reaction time and lowers decision probability.
	/// </summary>
	private float currentLevelPenalty;
	public float LevelPenalty
	{
		get { return currentLevelPenalty; }
		set { currentLevelPenalty = value < 0 ? 0: value; }
	}

	// Level
	public int LevelDifficulty { get; set; }
	
	// Data
	private float baseInaccuracy = 16.86f;
	private float baseReaction = 0.5f;
	private float baseProbability = 0.25f;

	/// <summary>
	/// These values are derived in UpdateDataByLevel from the base values, LevelDifficulty and
	/// currentLevelPenalty.
	/// </summary>
	private float currentInaccuracy;
	private float currentReaction;
	private float currentProbability;

	private AIRule_Mode aiMode;

	// Action
	private GameTimer reactionShoot;
	public GameObject targetMain; 
	private bool isShooting;
	private bool targetMainSee;

	/// <summary>
	/// Time.timeSinceLevelLoad when the main target was last seen while visible. An invisible main
	/// target is dropped 2 s after this time.
	/// </summary>
	private float lastSeenTime;

	private GameTimer reactionSecondaryShoot;
	/// <summary>
	/// Allows shooting a Destructible secondary target. It becomes true when the bot is stalled,
	/// has no path or has no target, and false again once it moves.
	/// </summary>
	private bool probabilityCaisse;
	public GameObject targetSecondary;
	private bool targetSecondarySee;

	private GameTimer reactionBonus;
	private bool probabilityBonus;
	public GameObject targetBonus;

	private GameTimer reactionDash;
	private bool probabilityDash;

	private GameTimer reactionFuite;
	private bool probabilityFuite;
	public GameObject targetFuite;

	private GameTimer reactionPosition;
	
	private GameTimer reactionRandomMove;
	private Vector2 randomMove;

	private Vector2 currentPositionCache = Vector2.zero;

	/// <summary>
	/// Caches the components and builds the timers, then rolls this bot's personality. Random.Range
	/// with int arguments excludes max, so with min (int)6.667 = 6 and max 15 the penalty is an
	/// integer from 6 to 14. The mode is chosen at random among AIRule_Mode values.
	/// </summary>
	private void Awake()
	{
		pathfinding = GetComponent<Pathfinding2D>();

		playerData = GetComponent<PlayerData>();

		// pathfindingTimer gates path rebuilds. It is reset after each build, so a new path is
		// built at most once per 2 s unless something calls SetDone.
		pathfindingTimer = new GameTimer(2f, true);
		forceResetPathTimer = new GameTimer(2f, true);

		reactionShoot = new GameTimer(baseReaction);
		reactionShoot.Reset();

		reactionSecondaryShoot = new GameTimer(baseReaction);
		reactionSecondaryShoot.Reset();
		reactionPosition = new GameTimer(baseReaction);
		reactionRandomMove = new GameTimer(baseReaction);
		reactionBonus = new GameTimer(baseReaction);
		reactionFuite = new GameTimer(baseReaction);

		int min = (int)(baseLevelPenalty * 0.6666667f);
		int max = (int)(baseLevelPenalty * 1.5f);
		currentLevelPenalty = UnityEngine.Random.Range(min, max);

		aiMode = Tools.GetRandom<AIRule_Mode>();
		// The dash timer runs 0.5 to 3.5 s, halved for OFFENSIVE mode.
		reactionDash = new GameTimer(UnityEngine.Random.Range(0.5f, 3.5f) * (aiMode != AIRule_Mode.OFFENSIVE ? 1f : 0.5f), true);

		// Gives distanceTarget a starting value before any target exists.
		ResetDistanceTarget(null);
	}

	/// <summary>
	/// Runs at the start of every tree tick with force false, and with force true when the bot is
	/// stuck. The per-tick sight and shooting flags are cleared here, so later stages must set them
	/// again on each tick. UpdateDataByLevel runs last, so a change to LevelDifficulty or
	/// LevelPenalty takes effect on the next tick.
	/// </summary>
	private void ResetBehavior(bool force)
	{
		pathfinding.SpecifiedCollider = playerData.CurrentGladiator == null ? null : playerData.CurrentGladiator.transform.FindChild("MovementCollision").GetComponent<PolygonCollider2D>();

		isShooting = false;
		targetMainSee = false;
		targetSecondarySee = false;
		if (!reactionShoot.IsPlaying())
		{
			reactionShoot.ReduceSavedTime(Time.deltaTime * 2f);
		}
		if (!reactionSecondaryShoot.IsPlaying())
		{
			reactionSecondaryShoot.ReduceSavedTime(Time.deltaTime * 2f);
		}


		// The full clear of targets, timers and rolls happens only when there is no gladiator or
		// when force is set.
		if (playerData.CurrentGladiator == null || force)
		{
			targetMain = null;
			targetFuite = null;
			targetBonus = null;

			targetMainSee = false;

			targetSecondary = null;
			targetSecondarySee = false;

			pathfinding.Clear();

			reactionShoot.Stop();
			reactionShoot.Reset();

			reactionSecondaryShoot.Stop();
			reactionSecondaryShoot.Reset();
			
			reactionPosition.Stop();
			
			reactionRandomMove.Stop();
			
			reactionBonus.Stop();
			
			reactionDash.Stop();

			probabilityBonus = false;
			probabilityDash = false;
			probabilityFuite = false;
			probabilityCaisse = false;

			randomMove = Vector2.zero;
		}

		UpdateDataByLevel();
	}

	/// <summary>
	/// Builds the root: reset, then a selector. The selector tries the skill-choosing branch, then
	/// the playing branch. The playing branch chains ObjectivePart into CombatPart into
	/// SecondaryTaskPart and requires NetworkServer.active, so bots act only on the server.
	/// </summary>
	public override ITreeBehaviorsElement BuildTreeBehavior()
	{
		TBAction reset = new TBAction(() =>
		{
			ResetBehavior(false);
		});

		// Takes skill 1, then restarts the behavior so the next tick sees the new player mode.
		TBAction action = new TBAction(() =>
		{
			//Skill
			playerData.PlayerNetwork.TakeSkill(1);
			

			// Recommencer
			GetComponent<ArtificialIntelligence>().ResetBehavior();
		});

		TBCondition skillCondition = new TBCondition(() =>
		{
			return playerData.PlayerMode == PlayerMode.CHOOSING_SKILLS;
		}, action);

		TBCondition gameCondition = new TBCondition(() =>
		{
			return playerData.PlayerMode == PlayerMode.PLAYING && playerData.CurrentGladiator != null && NetworkServer.active;
		}, ObjectivePart(CombatPart(SecondaryTaskPart())));

		TBSelector selector = new TBSelector();
		selector.Add(skillCondition);
		selector.Add(gameCondition);

		reset.SetNextElement(selector);

		return reset;
	}

	/// <summary>
	/// Returns actionUpdateGoal, which chooses a target, followed by actionFollow, which moves
	/// along a path to it, followed by nextElement.
	/// </summary>
	private ITreeBehaviorsElement ObjectivePart(ITreeBehaviorsElement nextElement)
	{
		// Mise a jour de la cible
		TBAction actionUpdateGoal = new TBAction(() =>
		{
			// A new goal is chosen only when there is no main target. Priority is a remembered
			// bonus, then a secondary gladiator (a crate is not promoted), then loot, then a
			// random enemy.
			if (targetMain == null)
			{
				//Controle de la cible, Ennemi - Loot - Caisse

				bool isEarlyGame = GameObject.Find("Server_GameManager").GetComponent<S_GameManager>().gameTimer.GetTime() < 10f;

				// SetDone makes actionFollow build a path to the new target right away.
				pathfindingTimer.SetDone();
				forceResetPathTimer.Reset();

				reactionShoot.Stop();
				reactionShoot.Reset();

				reactionPosition.Stop();

				reactionRandomMove.Stop();
				randomMove = Vector2.zero;

				// Cible = Bonus
				if (targetBonus != null)
				{
					targetMain = targetBonus;
					targetBonus = null;
				}

				// Cible = Caisse
				if (targetSecondary != null && targetSecondary.GetComponent<Gladiator>() != null)
				{
					targetMain = targetSecondary;
					targetSecondary = null;
				}


				int numberPU = playerData.CurrentGladiator.GetComponent<Gladiator>().PowerUps.Count;

				// Early game always prefers loot. Otherwise the int Range gives 0 to 99. With 0
				// power-ups that is 75% (>= 25), with 1 it is 50% (>= 50), and with 3 or more it
				// is never (>= 100).
				bool preferLoot = isEarlyGame ? true : UnityEngine.Random.Range(0, 100) >= 25 * (numberPU + 1);

				// Cible = Aleatoire
				if (targetMain == null)
				{
					// Cible = Loot ?
					if (preferLoot)
					{
						GameObject[] listLoots = GameObject.FindGameObjectsWithTag("Loot");
						if (listLoots.Length > 0)
						{
							targetMain = listLoots[UnityEngine.Random.Range(0, listLoots.Length)];
						}	
					}
				}

				// Cible = Aleatoire
				if (targetMain == null)
				{
					// Cible = Ennemi ?
					GameObject[] allgladiators = GameObject.FindGameObjectsWithTag("Gladiator").Where(go =>
					{
						// Keeps live gladiators whose PlayerData belongs to another team.
						return go != null && go.GetComponent<Gladiator>() != null && go.GetComponent<Gladiator>().PlayerData != null && playerData != null && !(go.GetComponent<Gladiator>().PlayerData.playerTeam == playerData.playerTeam);
					}).ToArray();
					GameObject[] botGladiators = allgladiators.Where(go =>
					{
						return go.GetComponent<Gladiator>().PlayerData != null && !go.GetComponent<Gladiator>().PlayerData.IsPlayer;
					}).ToArray();

					GameObject[] listEnnemis;

					// While the server game timer reads below 10, bots target other bots first, if
					// any exist.
					if (isEarlyGame && botGladiators.Length > 0)
					{
						listEnnemis = botGladiators;
					}
					else
					{
						listEnnemis = allgladiators;
					}

					if (listEnnemis.Length >= 1)
					{
						targetMain = listEnnemis[UnityEngine.Random.Range(0, listEnnemis.Length)];
						// A pick that is the bot's own gladiator or is invisible is discarded. The
						// next tick rolls again.
						if (targetMain.Equals(playerData.CurrentGladiator) || IsInvisible(targetMain))
						{
							targetMain = null;
						}
						else
						{
							// Re-rolls the preferred fighting distance for the new enemy.
							ResetDistanceTarget(playerData.CurrentGladiator.GetComponent<Gladiator>());
						}
					}
				}
			}

		});

		// Suivre la cible
		TBAction actionFollow = new TBAction(() =>
		{
			if (playerData.CurrentGladiator != null)
			{
				// The next checks detect a stall. memoPosition is the last point where progress
				// was counted, and forceResetPathTimer is the time since then.
				currentPositionCache = playerData.CurrentGladiator.transform.position.ToVector2();

				// Controle crash
				if (memoPosition == Vector2.zero)
				{
					memoPosition = currentPositionCache;
					forceResetPathTimer.Reset();

					probabilityCaisse = false;
				}
				// Controle deplacement
				else if (Vector2.Distance(memoPosition, currentPositionCache) > 0.2f)
				{
					memoPosition = currentPositionCache;
					forceResetPathTimer.Reset();
					probabilityCaisse = false;
				}
				else if(playerData.CurrentGladiator.GetComponent<MovementMotor2DOrtho>().movementType != MovementMotor_Type.LERP && pathfinding.State != PathfindingState.NO_PATH)
				{
					memoPosition = currentPositionCache;
					forceResetPathTimer.Reset();
				}
				
				pathfinding.Author = playerData.CurrentGladiator;

				// Controle temps depuis le dernier mouvement
				if (forceResetPathTimer.IsDone())
				{
					forceResetPathTimer.Reset();
					countResetPosition++;

					if (countResetPosition > 1)
					{
						// L'IA est bloqué, RESET.
						pathfinding.Clear();
						pathfindingTimer.SetDone();
						ResetBehavior(true);
						GetComponent<ArtificialIntelligence>().ClearBehaviour();

						GetComponent<ArtificialIntelligence>().enabled = false;

						// Arrete l'IA pendant 0.5s (temps du jeu, sur le thread principal) puis relance du behaviors tree
						Invoke("RelanceIA", 0.5f);
					}
					
					probabilityCaisse = true;
				}
				// Suivre le path.
				else if (targetMain != null)
				{
					// A path is rebuilt only when the old one has ended or none exists, and the
					// rebuild timer is done. While fleeing, the destination is targetFuite instead
					// of the main target.
					if (pathfinding.State == PathfindingState.ON_END || pathfinding.State == PathfindingState.NO_PATH)
					{
						if (pathfindingTimer.IsDone())
						{
							if(forceResetPathTimer.IsDone())
							{
								forceResetPathTimer.Reset();
							}

							Pathfinding_BuiltPath_Return resultPath = pathfinding.BuildPathTo(targetFuite != null ? targetFuite.transform.position : targetMain.transform.position);
							switch(resultPath)
							{
								// An unreachable target is dropped and the gladiator stops. Crate
								// shooting is allowed so a blocking Destructible can be cleared.
								case Pathfinding_BuiltPath_Return.NO_PATH:
									targetFuite = null;
									targetMain = null;
									pathfindingTimer.Reset();
									playerData.CurrentGladiator.GetComponent<MovementMotor2DOrtho>().movementType = MovementMotor_Type.POSITION;
									playerData.CurrentGladiator.GetComponent<Gladiator>().CurrentDirection = Vector2.zero;
									probabilityCaisse = true;
								break;

								case Pathfinding_BuiltPath_Return.OK:
									countResetPosition = 0;
									pathfindingTimer.Reset();
									forceResetPathTimer.Reset();
								break;
							}
						}
					}

					// Each step of the path puts the motor in LERP toward the next point. It also
					// aims along the movement unless a shot happened this tick.
					pathfinding.FollowPath((author, currentPosition, targetPosition) =>
					{
						author.GetComponent<MovementMotor2DOrtho>().movementType = MovementMotor_Type.LERP;
						author.GetComponent<MovementMotor2DOrtho>().TargetPosition = targetPosition; // Where we are going.
						author.GetComponent<MovementMotor2DOrtho>().LerpCurrentPosition = currentPosition; // Where we are.

						if (author.GetComponent<Gladiator>() != null && author.GetComponent<Gladiator>().PlayerData != null && !isShooting)
						{
							author.GetComponent<Gladiator>().PlayerData.CurrentAim = (targetPosition - currentPosition).normalized; //Calculate normalized data needed to move.
						}
					});
				}
				else
				{
					playerData.CurrentGladiator.GetComponent<MovementMotor2DOrtho>().movementType = MovementMotor_Type.POSITION;
					playerData.CurrentGladiator.GetComponent<Gladiator>().CurrentDirection = Vector2.zero;
					probabilityCaisse = true;
				}
			}
			else
			{
				// With no gladiator, the stall state is cleared so the next spawn starts fresh.
				memoPosition = Vector2.zero;
				forceResetPathTimer.Reset();
			}
		});


		actionUpdateGoal.SetNextElement(actionFollow);
		actionFollow.SetNextElement(nextElement);

		return actionUpdateGoal;
	}

	/// <summary>
	/// Wiring: if the main shot is allowed, the bot shoots, then may reposition, then checks
	/// fleeing. Otherwise it checks the secondary shot, and if that passes it shoots and then
	/// checks fleeing. Failing conditions fall through to nextElement.
	/// </summary>
	private ITreeBehaviorsElement CombatPart(ITreeBehaviorsElement nextElement)
	{
		// Shoot
		TBAction actionShootMain = new TBAction(() =>
		{
			if (targetMain != null)
			{
				reactionSecondaryShoot.Stop();
				reactionSecondaryShoot.Reset();

				targetSecondary = null;
				ShootOnGameObject(targetMain);
			}
		});

		// Returns true only when the main target is a Gladiator that appears in the AIView sight
		// list and reactionShoot has run to done.
		TBCondition shootMainCondition = new TBCondition(() =>
		{
			targetMainSee = false;
			if (targetMain == null || targetMain.GetComponent<Gladiator>() == null)
			{
				reactionShoot.Stop();
				reactionShoot.Reset();

				reactionPosition.Stop();

				reactionRandomMove.Stop();
				randomMove = Vector2.zero;

				return false;
			}

			Sight2DListener sight = playerData.CurrentGladiator.transform.FindChild("AIView").GetComponent<Sight2DListener>();
			if (!sight.Targets.Contains(targetMain))
			{
				// When the target is out of sight, the timer is stopped but not reset, unlike the
				// null case above.
				reactionShoot.Stop();

				reactionPosition.Stop();

				reactionRandomMove.Stop();
				randomMove = Vector2.zero;

				return false;
			}

			if (IsInvisible(targetMain))
			{
				if(targetMain.GetComponent<Gladiator>() == null || lastSeenTime + 2 < Time.timeSinceLevelLoad)
				{
					reactionShoot.Stop();
					reactionShoot.Reset();

					reactionPosition.Stop();

					reactionRandomMove.Stop();
					randomMove = Vector2.zero;

					targetMain = null;
					return false;
				}
			}
			else
			{
				targetMainSee = true;
				lastSeenTime = Time.timeSinceLevelLoad;
			}

			// This gate is shared by the reaction timers. On the first tick it starts or resumes
			// the timer and fails. It passes on every tick once the timer is done and playing.
			if (!reactionShoot.IsDone() || !reactionShoot.IsPlaying())
			{
				reactionShoot.Resume();
				return false;
			}
			else
			{
				return true;
			}
		}, actionShootMain);

		// Position
		TBAction actionChangePosition = new TBAction(() =>
		{
			if (playerData.CurrentGladiator == null || targetMain == null)
			{
				return;
			}

			float distanceToTarget = Vector3.Distance(targetMain.transform.position, playerData.CurrentGladiator.transform.position);
			Vector2 directionToTarget = (targetMain.transform.position.ToVector2() - playerData.CurrentGladiator.transform.position.ToVector2()).normalized;

			// Avance?
			Gladiator gladiator = playerData.CurrentGladiator.GetComponent<Gladiator>();
			gladiator.GetComponent<MovementMotor2DOrtho>().movementType = MovementMotor_Type.POSITION;

			if (distanceToTarget > distanceTarget + distanceMarge)
			{
				gladiator.CurrentDirection = directionToTarget;
				reactionRandomMove.Stop();
				randomMove = Vector2.zero;
			}
			else
			{
				gladiator.CurrentDirection = randomMove;
			}

			// Reflexion pour changez de position
			if (!reactionRandomMove.IsDone() || !reactionRandomMove.IsPlaying())
			{
				reactionRandomMove.Start();
			}
			// Update probabilité si direction null
			else if (randomMove == Vector2.zero)
			{
				reactionRandomMove.Reset();

				if (UnityEngine.Random.Range(0f, 1f) < currentProbability)
				{
					randomMove = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * 0.9f;
				}

				gladiator.CurrentDirection = randomMove;
			}

			// Rotation
			if (!isShooting && gladiator.CurrentDirection != Vector3.zero)
			{
				playerData.CurrentAim = gladiator.CurrentDirection.ToVector2();
			}
		});

		// Skipped while fleeing. Starting the reposition delay also cancels any drift.
		TBCondition conditionMove = new TBCondition(() =>
		{
			if (targetFuite != null)
			{
				return false;
			}

			if (!reactionPosition.IsDone() || !reactionPosition.IsPlaying())
			{
				reactionPosition.Start();

				reactionRandomMove.Stop();
				randomMove = Vector2.zero;

				return false;
			}
			else
			{
				return true;
			}
		}, actionChangePosition);

		// Décompte pour tirer sur la caise
		TBAction actionShootSecondary = new TBAction(() =>
		{
			if (targetSecondary != null)
			{
				if (targetMain == null || !targetMainSee)
				{
					if (targetSecondary.GetComponent<Gladiator>() != null)
					{
						targetMainSee = true;
						targetSecondarySee = false;
						targetMain = targetSecondary;
					}
				}

				ShootOnGameObject(targetSecondary);
			}
		});

		TBCondition shootSecondaryCondition = new TBCondition(() =>
		{
			targetSecondarySee = false;
			Sight2DListener checkEnvironment = playerData.CurrentGladiator.transform.FindChild("AIView").GetComponent<Sight2DListener>();

			if (targetSecondary == null || !checkEnvironment.Targets.Contains(targetSecondary))
			{
				reactionSecondaryShoot.Stop();
				targetSecondary = null;
			}

			// Select secondary target
			if (targetSecondary == null)
			{
				// Without a break, the last enemy gladiator or Destructible in sight order wins.
				foreach (GameObject go in checkEnvironment.Targets)
				{
					if (go != null)
					{
						if ((go.GetComponent<Gladiator>() != null && go.GetComponent<Gladiator>().PlayerData.playerTeam != playerData.playerTeam) || go.GetComponent<Destructible>() != null)
						{
							targetSecondary = go;
						}
					}
				}
			}

		
			if (targetSecondary == null)
			{
				reactionSecondaryShoot.Stop();
				return false;
			}

			if (IsInvisible(targetSecondary))
			{
				reactionSecondaryShoot.Stop();
				targetSecondary = null;
				return false;
			}
			targetSecondarySee = true;

			if (!reactionSecondaryShoot.IsDone() || !reactionSecondaryShoot.IsPlaying())
			{
				reactionSecondaryShoot.Resume();
				return false;
			}

			// A Destructible is shot only while probabilityCaisse is set and it is not dead.
			if (targetSecondary.GetComponent<Destructible>())
			{
				if(targetSecondary.GetComponent<Destructible>().isDead || !probabilityCaisse)
				{
					targetSecondary = null;
					reactionSecondaryShoot.Stop();
					return false;
				}
			}
			return targetSecondary != null;
		}, actionShootSecondary);

		// Check target
		TBAction actionGetTargetEscape = new TBAction(() =>
		{

			if (targetFuite == null)
			{
				GameObject[] listLoot = GameObject.FindGameObjectsWithTag("Loot");
				foreach (GameObject loot in listLoot)
				{
					PowerUpLoot powerUp = loot.GetComponent<PowerUpLoot>();

					targetFuite = powerUp.gameObject;
					// Sinon le bot prend tout les boosts sur son chemin
					if (powerUp.Power == PowerUpEnum.HEAL)
					{
						break;
					}
				}
			}
		});

		// Condition de fuite
		TBCondition fuiteCondition = new TBCondition(() =>
		{
			if (playerData.CurrentGladiator == null)
			{
				return false;
			}

			Health health = playerData.CurrentGladiator.GetComponent<Health>();
			Gladiator gladiator = playerData.CurrentGladiator.GetComponent<Gladiator>();

			// Focus panic mode only under 90% health
			if (health.current >= health.maximum * 0.9f)
			{
				reactionFuite.Stop();
				probabilityFuite = false;
				return false;
			}
			// Start
			if (!reactionFuite.IsDone() || !reactionFuite.IsPlaying())
			{
				reactionFuite.Start();
				return false;
			}

			// 0 < danger < 2
			float danger = (1f - health.current / health.maximum) * 2f;

			if (gladiator.WeaponPrimary.IsBurning)
			{
				danger *= 2f;
			}

			// Update probability
			if (!probabilityFuite)
			{
				// For example, with danger 1 and probability 0.25: DEFENSIVE gives 0.5 and OFFENSIVE
				// gives 0.125. The roll is kept until the reaction timer restarts, so it is not
				// rerolled every tick.
				float p = currentProbability * danger * (aiMode != AIRule_Mode.DEFENSIVE ? 1 : 2) * (aiMode != AIRule_Mode.OFFENSIVE ? 1f : 0.5f);
				probabilityFuite = UnityEngine.Random.Range(0f, 1f) < p;
			}


			if (!probabilityFuite)
			{
				reactionFuite.Reset();
				return false;
			}
			else
			{
				return true;
			}
		}, actionGetTargetEscape);



		shootMainCondition.SetElseElementResult(shootSecondaryCondition);
		actionShootSecondary.SetNextElement(fuiteCondition);
		actionShootMain.SetNextElement(conditionMove);
		conditionMove.SetElseElementResult(fuiteCondition);
		actionChangePosition.SetNextElement(fuiteCondition);
		shootSecondaryCondition.SetElseElementResult(nextElement);
		fuiteCondition.SetElseElementResult(nextElement);
		actionGetTargetEscape.SetNextElement(nextElement);

		return shootMainCondition;
	}

	/// <summary>
	/// Returns bonusCondition. Whether it passes or fails, it leads to dashCondition, which runs
	/// actionDash when it passes.
	/// </summary>
	private ITreeBehaviorsElement SecondaryTaskPart()
	{
		// Aller chercher le bonus
		TBAction actionTakeBonus = new TBAction(() =>
		{
			if (playerData.CurrentGladiator == null || targetBonus == null)
			{
				return;
			}

			// Switching the main target to the bonus forces an immediate path rebuild.
			if (targetMain != targetBonus)
			{
				targetMain = targetBonus;
				pathfindingTimer.SetDone();
			}
		});

		// Condition de bonus
		TBCondition bonusCondition = new TBCondition(() =>
		{
			Sight2DListener checkEnvironment = playerData.CurrentGladiator.transform.FindChild("AIView").GetComponent<Sight2DListener>();

			if (targetBonus == null || !checkEnvironment.Targets.Contains(targetBonus))
			{
				reactionBonus.Stop();
				probabilityBonus = false;
				targetBonus = null;
			}

			// Select bonus
			if (targetBonus == null)
			{
				// The last PowerUpLoot in sight order is kept.
				foreach (GameObject go in checkEnvironment.Targets)
				{
					if (go != null && go.GetComponent<PowerUpLoot>() != null)
					{
						targetBonus = go;
					}
				}
			}

			if (targetBonus == null)
			{
				reactionBonus.Stop();
				probabilityBonus = false;
				return false;
			}

			// Start
			if (!reactionBonus.IsDone() || !reactionBonus.IsPlaying())
			{
				reactionBonus.Start();
				return false;
			}

			// Update probability
			if (!probabilityBonus)
			{
				// Example with probability 0.25: TACTIQUE gives 0.5, DEFENSIVE gives 0.125, and
				// other modes give 0.25.
				float p = currentProbability * (aiMode != AIRule_Mode.TACTIQUE ? 1 : 2) * (aiMode != AIRule_Mode.DEFENSIVE ? 1f : 0.5f);
				probabilityBonus = UnityEngine.Random.Range(0f, 1f) < p;
			}

			if (!probabilityBonus)
			{
				reactionBonus.Reset();
				return false;
			}
			else
			{
				return true;
			}
		}, actionTakeBonus);

		// Dash
		TBAction actionDash = new TBAction(() =>
		{
			if (playerData.CurrentGladiator == null)
			{
				return;
			}

			Gladiator gladiator = playerData.CurrentGladiator.GetComponent<Gladiator>();
			Vector3 direction = gladiator.CurrentDirection;
			// Jumps only while the gladiator has a nonzero movement direction.
			if (Mathf.Abs(direction.x) > 0f || Mathf.Abs(gladiator.CurrentDirection.y) > 0f)
			{
				gladiator.Jump();
			}
		});

		// Condition de dash
		TBCondition dashCondition = new TBCondition(() =>
		{
			if (playerData.CurrentGladiator == null)
			{
				return false;
			}

			Health health = playerData.CurrentGladiator.GetComponent<Health>();
			Gladiator gladiator = playerData.CurrentGladiator.GetComponent<Gladiator>();

			// A dash is considered only when the bot is shooting or not at full health, and the
			// gladiator's jump timer exists, is playing and has charges left.
			if ((!isShooting && health.current >= health.maximum) || gladiator.JumpTimer == null || !gladiator.JumpTimer.IsPlaying() || gladiator.JumpCharges <= 0)
			{
				reactionDash.Stop();
				probabilityDash = false;
				return false;
			}

			// Start
			if (!reactionDash.IsDone() || !reactionDash.IsPlaying())
			{
				reactionDash.Start();
				return false;
			}

			// Update probability
			if (!probabilityDash)
			{
				// OFFENSIVE doubles the dash chance and TACTIQUE halves it.
				float p = currentProbability * (aiMode != AIRule_Mode.OFFENSIVE ? 1 : 2) * (aiMode != AIRule_Mode.TACTIQUE ? 1f : 0.5f);
				probabilityDash = UnityEngine.Random.Range(0f, 1f) < p;
			}

			if (!probabilityDash)
			{
				reactionDash.Reset();
				return false;
			}
			else
			{
				return true;
			}
		}, actionDash);



		bonusCondition.SetElseElementResult(dashCondition);
		actionTakeBonus.SetNextElement(dashCondition);

		return bonusCondition;
	}

	/// <summary>
	/// Called by name through Invoke after the 0.5 s stall pause.
	/// </summary>
	private void RelanceIA()
	{
		GetComponent<ArtificialIntelligence>().enabled = true;
	}

	/// <summary>
	/// Ignores self-damage, attackers already targeted, and teammates. The attacker fills an empty
	/// main slot first, then an empty secondary slot. Otherwise it replaces a secondary target that
	/// is unseen or is not a gladiator.
	/// </summary>
	public void OnHurt(PlayerData attacker)
	{
		if(attacker == playerData)
		{
			return;
		}

		if (attacker.CurrentGladiator == targetMain || attacker.CurrentGladiator == targetSecondary)
		{
			return;
		}

		if (attacker.playerTeam == playerData.playerTeam)
		{
			return;
		}

		if (targetMain == null)
		{
			targetMain = attacker.CurrentGladiator;
			return;
		}
		if (targetSecondary == null)
		{
			targetSecondary = attacker.CurrentGladiator;
			return;
		}

		if (targetSecondary != null)
		{
			if(!targetSecondarySee || targetSecondary.GetComponent<Gladiator>() == null)
			{
				targetSecondary = attacker.CurrentGladiator;
				return;
			}
		}
	}

	/// <summary>
	/// Objects without a Gladiator component never count as invisible.
	/// </summary>
	private bool IsInvisible(GameObject target)
	{
		Gladiator g = target.GetComponent<Gladiator>();
		return g != null && g.IsInvisible();
	}

	/// <summary>
	/// Aims from the shootOut point. It sets CurrentAim to the true direction but fires along a
	/// direction offset uniformly from -currentInaccuracy up to +currentInaccuracy. The second
	/// ForceShoot argument is whether the target lies within the secondary weapon's reach.
	/// </summary>
	private void ShootOnGameObject(GameObject go)
	{
		if (playerData.CurrentGladiator == null || go == null)
		{
			return;
		}

		isShooting = true;

		Vector2 direction = (go.transform.position.ToVector2() - playerData.CurrentGladiator.GetComponent<Gladiator>().shootOut.position.ToVector2()).normalized;

		float distance = Vector2.Distance(go.transform.position.ToVector2(), playerData.CurrentGladiator.transform.position.ToVector2());

		// Inprecision
		float angle = direction.ToAngle() + (-1f * currentInaccuracy + UnityEngine.Random.Range(0, currentInaccuracy * 2));

		Vector2 newDirection = Tools.GetVectorDirectionFromAngle(angle);

		playerData.CurrentAim = direction;
		playerData.CurrentGladiator.GetComponent<Gladiator>().ForceShoot(newDirection, GetAttackDistance(playerData.CurrentGladiator.GetComponent<Gladiator>(), true) > distance);
	}

	/*
	 *	Chaque IA a une personnalité unique mais de niveaux différents.
	 */
	private void UpdateDataByLevel()
	{
		// Update inaccuracy
		float percent = baseInaccuracy * (LevelDifficulty == 1 ? 2f : LevelDifficulty == 3 ? 0.5f : 1f);
		currentInaccuracy = percent / baseLevelPenalty * currentLevelPenalty;

		// Update shoot delay
		percent = baseReaction * (LevelDifficulty == 1 ? 2f : LevelDifficulty == 3 ? 0.5f : 1f);
		currentReaction = percent / baseLevelPenalty * currentLevelPenalty;

		percent = baseProbability * (LevelDifficulty == 1 ? 0.5f : LevelDifficulty == 3 ? 2f : 1f);
		currentProbability = percent * (2 - currentLevelPenalty / baseLevelPenalty);
		// Probability would go negative for penalties above 20, so it is clamped to 0.
		currentProbability = currentProbability < 0 ? 0 : currentProbability;

		reactionShoot.SetDelay(currentReaction);
		reactionSecondaryShoot.SetDelay(currentReaction);
		// TACTIQUE halves the bonus delay and DEFENSIVE halves the flee delay.
		reactionBonus.SetDelay(currentReaction * (aiMode != AIRule_Mode.TACTIQUE ? 1f : 0.5f));
		reactionFuite.SetDelay(currentReaction * (aiMode != AIRule_Mode.DEFENSIVE ? 1f : 0.5f));
		reactionPosition.SetDelay(currentReaction);
		reactionRandomMove.SetDelay(currentReaction);
	}

	//
	// Distance
	//

	private float GetAttackDistance(Gladiator gladiator, bool secondary)
	{
		WeaponHolder wh = (secondary && gladiator.WeaponSecondary != null && gladiator.WeaponSecondary.CurrentWeaponData != null) ? gladiator.WeaponSecondary : gladiator.WeaponPrimary;

		float ratio = 1f;
		float dist = 11f;

		if (wh != null && wh.CurrentWeaponData != null)
		{
			ratio = wh.CurrentWeaponData.DistanceRatio;
			dist = wh.CurrentWeaponData.BulletPrefab.GetComponent<BulletNetwork>()._distanceMax;
		}
		return dist * ratio;
	}

	private void ResetDistanceTarget(Gladiator gladiator)
	{
		float d = distanceBase;

		if (gladiator != null)
		{
			float d1 = GetAttackDistance(gladiator, false);
			float d2 = GetAttackDistance(gladiator, true);

			// Max
			d = d > d1 ? d : d1;
			d = d > d2 ? d : d2;
		}

		// Float Random.Range includes both ends, so distanceTarget falls between 2.5 and 6.5.
		distanceTarget = UnityEngine.Random.Range(distanceBase - distanceRand, distanceBase + distanceRand);
	}
}
