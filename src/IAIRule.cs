using UnityEngine;
using UnityEngine.Assertions;

/// AI Rule is structurally a Tree behavior to make decisions in game and provide actions to buid its AI
public abstract class IAIRule : MonoBehaviour {
	void Start () {
	}

	void Update () {
	}

	/// Builds the tree behavior.
	public abstract ITreeBehaviorsElement BuildTreeBehavior();
}
