/*
 * Tree-behavior element holding a list of children that can grow or shrink.
 */
using System.Collections.Generic;

public interface ITBSelector : ITreeBehaviorsElement {
	List<ITreeBehaviorsElement> GetChildren();

	void Add(ITreeBehaviorsElement element);
	void Remove(ITreeBehaviorsElement element);
}
