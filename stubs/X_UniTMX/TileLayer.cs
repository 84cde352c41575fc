// Replacement of the X_UniTMX tile-map plug-in: a TMX <layer> of tiles, plus the mesh data the map loader keeps for reloads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
	public class TileLayer : Layer
	{
		const uint FLIPPED_HORIZONTALLY = 0x80000000;
		const uint FLIPPED_VERTICALLY = 0x40000000;
		const uint FLIPPED_DIAGONALLY = 0x20000000;

		/// <summary>
		/// Tiles[x, y], null where the cell is empty. y counts up from the bottom row (the TMX rows
		/// count down), so a cell's indices are its position in the world.
		/// </summary>
		public Tile[,] Tiles { get; private set; }

		public bool IsMeshBuild { get; set; }
		public List<Texture2D> MeshTextures { get; set; }
		public List<Vector3>[] MeshVertices { get; set; }
		public List<int>[] MeshTriangles { get; set; }
		public List<Vector2>[] MeshUV { get; set; }
		public int[] MeshVertexCount { get; set; }

		/// <summary>
		/// Reads the layer's CSV data (or its plain &lt;tile gid&gt; list). With makeUnique every cell gets
		/// its own Tile; otherwise cells with the same gid and flips share one.
		/// </summary>
		internal TileLayer(XmlElement node, List<TileSet> tileSets, bool makeUnique)
			: base(node.GetAttribute("name"), TileSet.Attr(node, "width"), TileSet.Attr(node, "height"), TmxProperties.Read(node))
		{
			Tiles = new Tile[Width, Height];

			XmlElement data = node["data"];
			List<uint> gids = new List<uint>();
			string encoding = data.GetAttribute("encoding");
			if (encoding == "csv")
			{
				foreach (string value in data.InnerText.Split(new char[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					gids.Add(uint.Parse(value, CultureInfo.InvariantCulture));
				}
			}
			else if (encoding.Length == 0)
			{
				foreach (XmlElement tile in data.GetElementsByTagName("tile"))
				{
					gids.Add(tile.HasAttribute("gid") ? uint.Parse(tile.GetAttribute("gid"), CultureInfo.InvariantCulture) : 0);
				}
			}
			else
			{
				throw new NotSupportedException("TMX layer '" + Name + "': only csv or plain <tile> data is read, not " + encoding);
			}
			if (gids.Count != Width * Height)
			{
				throw new FormatException("TMX layer '" + Name + "': " + gids.Count + " tiles for " + Width + "x" + Height);
			}

			Dictionary<uint, Tile> shared = new Dictionary<uint, Tile>();
			for (int i = 0; i < gids.Count; i++)
			{
				uint raw = gids[i];
				if (raw == 0)
					continue;

				Tile tile;
				if (makeUnique || !shared.TryGetValue(raw, out tile))
				{
					SpriteEffects effects = SpriteEffects.None;
					if ((raw & FLIPPED_HORIZONTALLY) != 0) effects |= SpriteEffects.FlipHorizontally;
					if ((raw & FLIPPED_VERTICALLY) != 0) effects |= SpriteEffects.FlipVertically;
					if ((raw & FLIPPED_DIAGONALLY) != 0) effects |= SpriteEffects.FlipDiagonally;
					int gid = (int)(raw & ~(FLIPPED_HORIZONTALLY | FLIPPED_VERTICALLY | FLIPPED_DIAGONALLY));

					TileSet tileSet = tileSets.Find(ts => ts.Holds(gid));
					if (tileSet == null)
						throw new FormatException("TMX layer '" + Name + "': gid " + gid + " is in no tileset");
					tile = tileSet.CreateTile(gid, effects);
					shared[raw] = tile;
				}

				int row = i / Width;
				Tiles[i % Width, Height - 1 - row] = tile;
			}
		}
	}
}
