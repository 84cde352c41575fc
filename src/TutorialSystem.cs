/*
 * Keeps a table of pending tutorial steps keyed by TutorialType. Each step has a message, a
 * condition on PlayerData that decides when it may show, and, for some steps, a check that reads
 * Unity input. GetNextTutorial picks the first step whose condition holds, in enum order.
 * RemoveTutorialDone deletes finished steps by flag. Many conditions test whether earlier keys are
 * gone, so removing one step unlocks the next. The shared inputStates flags gather inputs across
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial system.
/// </summary>
public class TutorialSystem {

	public static readonly float TUTORIAL_DELAY = 8f;

	public GameTimer Timer { get; set; }

	/// <summary>
	/// Holds the steps still pending. Steps are removed once done, and the conditions below check
	/// for missing keys, so removing an entry is what moves the sequence forward.
	/// </summary>
	public Dictionary<TutorialType, TutorialWork> tutorials;

	/// <summary>
	/// Bit flags for the inputs seen so far. This code only sets them with |= and never clears
	/// them, so an input pressed on an earlier frame still counts later.
	/// </summary>
	private InputStateEnum inputStates;

	/// <summary>
	/// Enum values, filled lazily on the first RemoveTutorialDone call.
	/// </summary>
	private List<TutorialType> cacheTutorialTypes;

	/// <summary>
	/// Initializes a new instance of the <see cref="TutorialSystem"/> class.
	/// </summary>
	public TutorialSystem() {

		Init();
	}

	#region Initialization

	/// <summary>
	/// Inits the starting tutorials.
	/// </summary>
	private void Init() {

		tutorials = new Dictionary<TutorialType, TutorialWork>();

		inputStates = InputStateEnum.NONE;

		Timer = new GameTimer(1f, false);

		// Each axis past 0.01 in either sign sets its own flag. The check returns true only once
		// all four flags are set. For example, left, right, up and down can be pressed on four
		// separate frames and it still passes.
		tutorials.Add(TutorialType.COMMANDS_ZQSD,
			new TutorialWork(
				"Press W,A,S,D or Z,Q,S,D to move.",
				(data) => { return true; },
				(system, data) => {

					if (Input.GetAxis("Horizontal") <= -0.01f) {
						inputStates |= InputStateEnum.Moving_Left;
					}
					if (Input.GetAxis("Horizontal") >= 0.01f) {
						inputStates |= InputStateEnum.Moving_Right;
					}
					if (Input.GetAxis("Vertical") >= 0.01f) {
						inputStates |=  InputStateEnum.Moving_Up;
					}
					if (Input.GetAxis("Vertical") <= -0.01f) {
						inputStates |= InputStateEnum.Moving_Down;
					}

					return ((inputStates & InputStateEnum.Moving_Left) == InputStateEnum.Moving_Left) &&
						((inputStates & InputStateEnum.Moving_Right) == InputStateEnum.Moving_Right) &&
						((inputStates & InputStateEnum.Moving_Up) == InputStateEnum.Moving_Up) &&
						((inputStates & InputStateEnum.Moving_Down) == InputStateEnum.Moving_Down);
				})
		);

		tutorials.Add(TutorialType.COMMANDS_DASH,
			new TutorialWork(
				"Press SPACE to dash and dodge.",
				(data) => {
					// Becomes available only after the movement step has been removed.
					return !tutorials.Keys.Contains(TutorialType.COMMANDS_ZQSD);
				},
				(system, data) => {
					// Unlike the other checks, this stores no flag. It is true only while Dash is
					// held during the call.
					return Input.GetButton("Dash");
				})
		);
			
		tutorials.Add(TutorialType.COMMANDS_AIMSHOOT,
			new TutorialWork(
				"Use your mouse to aim.\nPress LEFT MOUSE BUTTON to shoot.",
				(data) => {
					return !tutorials.Keys.Contains(TutorialType.COMMANDS_ZQSD) 
						&& !tutorials.Keys.Contains(TutorialType.COMMANDS_DASH);
				},
				(system, data) => {

					if (Input.GetButton("Fire1")) {
						inputStates |= InputStateEnum.Shoot_Primary;
					}

					return (inputStates & InputStateEnum.Shoot_Primary) == InputStateEnum.Shoot_Primary;
				})
		);

		// Passes null as the third argument, so this step has no input check.
		tutorials.Add(TutorialType.OBJECTIVE_MAIN,
			new TutorialWork(
				"Your goal is to get points by killing your enemies." +
				"\nIf they shoot, they will appear on your radar.s",
				(data) => {
					return !tutorials.Keys.Contains(TutorialType.COMMANDS_ZQSD) &&
						!tutorials.Keys.Contains(TutorialType.COMMANDS_DASH) &&
						!tutorials.Keys.Contains(TutorialType.COMMANDS_AIMSHOOT);
				}, null)
		);

		tutorials.Add(TutorialType.OBJECTIVE_RADAR1,
			new TutorialWork(
				"The best way to win is to collect power-ups." +
				"\nThey are displayed in white on your radar." +
				"\nGo get one!",
				(data) => {
					return !tutorials.Keys.Contains(TutorialType.OBJECTIVE_MAIN);
				},
				null)
		);

		tutorials.Add(TutorialType.OBJECTIVE_POWERUP,
			new TutorialWork(
				"You gain a temporary buff!" +
				"\nUse it to your advantage against your enemies.",
				(data) => {

					// True when the gladiator holds at least one BONUS or ULTIMATE power-up. The
					// null test comes first, so GetComponent is never called on a missing
					// gladiator.
					return (data.CurrentGladiator != null && data.CurrentGladiator.GetComponent<Gladiator>().PowerUps.Where(p => 
						p.power.GetPowerUpType() == PowerUpTypeEnum.BONUS ||
						p.power.GetPowerUpType() == PowerUpTypeEnum.ULTIMATE
					).Count() > 0);
				}, null)
		);

		tutorials.Add(TutorialType.OBJECTIVE_SECONDARYSHOOT,
			new TutorialWork(
				"Your gain a secondary weapon!" +
				"\nPress RIGHT MOUSE BUTTON to use it.",
				(data) => {

					return (data.CurrentGladiator != null && data.CurrentGladiator.GetComponent<Gladiator>().PowerUps.Where(p => 
						p.power.GetPowerUpType() == PowerUpTypeEnum.WEAPON
					).Count() > 0);
				},
				(system, data) => {

					if (Input.GetButton("Fire2")) {
						inputStates |= InputStateEnum.Shoot_Secondary;
					}

					return (inputStates & InputStateEnum.Shoot_Secondary) == InputStateEnum.Shoot_Secondary;
				})
		);

		tutorials.Add(TutorialType.WEAPON_BURN,
			new TutorialWork(
				"Your gun is overheating!" +
				"\nTake cover and wait" +
				"\nuntil your weapons cool down.",
				(data) => {

					// Shows only after OBJECTIVE_MAIN has been removed, and only when
					// currentBurnPourc is above 0.95.
					return !tutorials.Keys.Contains(TutorialType.OBJECTIVE_MAIN) &&
						data.CurrentGladiator != null &&
						data.CurrentGladiator.GetComponent<Gladiator>() != null &&
						data.CurrentGladiator.GetComponent<Gladiator>().currentBurnPourc > 0.95f;
				}, null)
		);

		tutorials.Add(TutorialType.IN_BUSH,
			new TutorialWork(
				"Your are in a bush!" +
				"\nInside, you can not be targeted by your rivals," +
				"\nas long as you are invisible.",
				(data) => {
					return !tutorials.Keys.Contains(TutorialType.OBJECTIVE_MAIN) && data.CurrentGladiator != null &&
						data.CurrentGladiator.GetComponent<Gladiator>() != null &&
						data.CurrentGladiator.GetComponent<Gladiator>().IsBushInvisible(null);
				}, null)
		);
	}

	#endregion Initialization

	/// <summary>
	/// Get the first Tutorial not completed in order, based on gladiator's data.
	/// </summary>
	/// <param name="playerData">Player data.</param>
	public TutorialType GetNextTutorial(PlayerData playerData) {

		// Steps are tried in the order Enum.GetValues returns them, which is by value. Dictionary
		// insertion order plays no part, so the enum values set the priority.
		Array tutorialTypes = Enum.GetValues(typeof(TutorialType));
		for (int i = 0; i < tutorialTypes.Length; ++i) {

			TutorialType tutorialType = (TutorialType)tutorialTypes.GetValue(i);
			// The ContainsKey guard skips enum values that never had an entry or were already
			// removed.
			if (tutorials.ContainsKey(tutorialType) && tutorials[tutorialType].Condition(playerData)) {
				return tutorialType;
			}
		}

		// Returned when no remaining condition holds, including when every entry has been removed.
		return TutorialType.NONE;
	}

	/// <summary>
	/// Gets the tutorial work by the specified tutorial type.
	/// </summary>
	/// <param name="tutorialType">Tutorial type.</param>
	public TutorialWork GetTutorialWork(TutorialType tutorialType) {
		// The indexer throws KeyNotFoundException for a type that has been removed or was never
		// added.
		return tutorials[tutorialType];
	}

	/// <summary>
	/// Removes the tutorial done by the specified type flag.
	/// </summary>
	/// <remarks>Remove tutorials based on flags !</remarks>
	/// <param name="typeDoneFlag">Type done flag.</param>
	public void RemoveTutorialDone(TutorialType typeDoneFlag) {

		// The enum list is built once and reused on later calls.
		if (cacheTutorialTypes == null) {

			cacheTutorialTypes = new List<TutorialType>();
			Array tutorialTypes = Enum.GetValues(typeof(TutorialType));
			for (int i = 0; i < tutorialTypes.Length; ++i) {
				cacheTutorialTypes.Add((TutorialType)tutorialTypes.GetValue(i));
			}
		}
			
		foreach (TutorialType type in cacheTutorialTypes) {

			// A type is removed when all of its bits are in typeDoneFlag, so one call can clear
			// several combined flags; for example, COMMANDS_ZQSD | COMMANDS_DASH removes both. By
			// bitwise rules, any type with value zero would match every flag.
			if (tutorials.ContainsKey(type) && (typeDoneFlag & type) == type) {
				// The loop walks the cached list, not the dictionary, so removing entries during
				// it does not break the enumeration.
				tutorials.Remove(type);
			}
		}
	}
}
