// Stand-in for the Unity engine: Canvas (keeps its sorting values, draws nothing).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder;
	}
}
