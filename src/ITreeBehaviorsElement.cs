/*
 * Base tree-behavior element; Select returns a list of actions.
 */
using System.Collections.Generic;

public interface ITreeBehaviorsElement {
	List<ITBAction> Select();
}
