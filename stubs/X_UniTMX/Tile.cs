// Replacement of the X_UniTMX tile-map plug-in: one placed tile (its tileset, source rectangle, flips and properties).
using System.Collections.Generic;
using UnityEngine;

namespace X_UniTMX
{
	public class Tile
	{
		internal Dictionary<string, string> properties;

		/// <summary>The tile's rectangle in the tileset image, in pixels, y counted down from the image top.</summary>
		public Rect Source { get; private set; }
		public TileSet TileSet { get; private set; }
		public SpriteEffects SpriteEffects { get; private set; }

		internal Tile(TileSet tileSet, Rect source, Dictionary<string, string> properties, SpriteEffects spriteEffects)
		{
			TileSet = tileSet;
			Source = source;
			this.properties = properties;
			SpriteEffects = spriteEffects;
		}

		public string GetPropertyAsString(string name)
		{
			return TmxProperties.AsString(properties, name);
		}

		public float GetPropertyAsFloat(string name)
		{
			return TmxProperties.AsFloat(properties, name);
		}

		public int GetPropertyAsInt(string name)
		{
			return TmxProperties.AsInt(properties, name);
		}
	}
}
