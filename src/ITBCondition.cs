/*
 * Tree-behavior element with a boolean check and a settable result element.
 */
using UnityEngine;

public interface ITBCondition : ITreeBehaviorsElement {
	bool CanCondition();

	ITreeBehaviorsElement GetElementResult();
	void SetElementResult(ITreeBehaviorsElement elementResult);
}
