// Replacement of the X_UniTMX tile-map plug-in: the flip flags a TMX gid carries for its tile.
using System;

namespace X_UniTMX
{
	[Flags]
	public enum SpriteEffects
	{
		None = 0,
		FlipHorizontally = 1,
		FlipVertically = 2,
		FlipDiagonally = 4
	}
}
