/*
 * Three tree elements whose Select builds the list of actions to run, or returns null when nothing
 * applies. A condition hands Select to its then or else branch. A selector returns the first child
 * that yields a list. An action chains to its next element and adds itself after the actions that
 * follow it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Assertions;


[Serializable]
public class TBAction : ITBAction, ITreeBehaviorsElement {
	Action actionUpdate;
	ITreeBehaviorsElement nextElement;

	public TBAction (Action actionUpdate) {
		this.actionUpdate = actionUpdate;
	}

	public void SetNextElement(ITreeBehaviorsElement nextElement) {
		this.nextElement = nextElement;
	}

	public ITreeBehaviorsElement GetNextElement () {
		return nextElement;
	}

	public List<ITBAction> Select () {
		List<ITBAction> selected = null;
		if (GetNextElement () != null) {
			selected = GetNextElement ().Select();
		}
		if (selected == null) {
			selected = new List<ITBAction>();
		}
		// Adding after the recursive call reverses the chain: for A then B then C, C returns [C],
		// B makes [C, B] and A makes [C, B, A].
		selected.Add (this);
		return selected;
	}

	public void Update () {
		actionUpdate ();
	}
}


[Serializable]
public class TBCondition : ITBCondition, ITreeBehaviorsElement {
	ITreeBehaviorsElement elementResult;
	ITreeBehaviorsElement elseElementResult;
	Func<bool> actionCanCondition;

	public TBCondition (Func<bool> actionCanCondition, ITreeBehaviorsElement elementResult) {
		this.actionCanCondition = actionCanCondition;
		this.elementResult = elementResult;
	}

	public List<ITBAction> Select () {
		if (CanCondition ()) {
			// elementResult has no null check here, so it must be set whenever the condition can
			// be true.
			return elementResult.Select ();
		} else if(elseElementResult != null) {
			return elseElementResult.Select ();
		}
		// A false condition with no else branch yields null, which a selector treats as a child
		// that failed.
		return null;
	}

	public ITreeBehaviorsElement GetElementResult () {
		return elementResult;
	}

	public void SetElementResult (ITreeBehaviorsElement elementResult) {
		this.elementResult = elementResult;
	}

	public void SetElseElementResult (ITreeBehaviorsElement elseElementResult) {
		this.elseElementResult = elseElementResult;
	}

	public bool CanCondition () {
		return actionCanCondition ();
	}
}


[Serializable]
public class TBSelector : ITreeBehaviorsElement {
	List<ITreeBehaviorsElement> children;

	public TBSelector () {
		children = new List<ITreeBehaviorsElement> ();
	}

	public List<ITBAction> Select () {
		List<ITBAction> result = new List<ITBAction>();
		for (int i = 0; i < children.Count; i++) {
			List<ITBAction> select = children [i].Select ();
			if (select != null) {
				return select;
			}
		}
		// Nothing is ever added to result, so when no child yields a list the selector returns
		// null.
		return result.Count > 0 ? result : null;
	}

	public List<ITreeBehaviorsElement> GetChildren () {
		return children;
	}

	public void Add (ITreeBehaviorsElement element) {
		children.Add (element);
	}

	public void Remove (ITreeBehaviorsElement element) {
		children.Remove (element);
	}

}
