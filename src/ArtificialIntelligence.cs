using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Assertions;

/// TargetEntity AI Controller
public class ArtificialIntelligence : MonoBehaviour {
	public IAIRule aiRule;
	ITreeBehaviorsElement treeBehavior;
	GameTimer aiTimer;
	public float updateDelay = 0.1F;
	List<ITBAction> updateAIList = new List<ITBAction>();

	void Start () {
	}

	void Awake () {
		// aiRule must be assigned before Awake runs.
		treeBehavior = aiRule.BuildTreeBehavior ();
		aiTimer = new GameTimer (updateDelay, true);
		// Marked done so the first Update makes a choice at once instead of waiting one delay.
		aiTimer.SetDone ();
	}

	void Update () {
		UpdateBehavior ();
		for (int i = 0; i < updateAIList.Count; i++) {
			updateAIList [i].Update ();
		}
	}

	/// <summary>
	/// Picks new actions only when the timer has run out, so choices change at most once every
	/// updateDelay seconds while the chosen actions still run every frame.
	/// </summary>
	void UpdateBehavior() {
		if (aiTimer.IsDone ()) {
			aiTimer.ResetSynchro ();
			// A null selection means nothing in the tree applies, so all running actions stop.
			List<ITBAction> selected = treeBehavior.Select ();
			if (selected == null) {
				updateAIList.Clear ();
			} else {
				// TBAction.Select appends itself after its successors, so reversing puts the first
				// action of the chain first.
				selected.Reverse ();
				updateAIList = selected;
			}
		}
	}

	/// Clear the current AI behavior, and force players to stop doing any actions
	public void ClearBehaviour() {
		updateAIList.Clear ();
	}

	/// Reset the tree behavior, and force to make new choice
	public void ResetBehavior() {
		aiTimer.SetDone ();
	}

	/// Rebuild tree behavior
	public void RebuildTreeBehavior() {
		treeBehavior = aiRule.BuildTreeBehavior ();
	}
}
