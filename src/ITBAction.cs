/*
 * Tree-behavior element that adds an Update method to Select.
 */
using UnityEngine;

public interface ITBAction : ITreeBehaviorsElement {
	void Update();
}
