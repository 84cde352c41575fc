// Replacement of the X_UniTMX tile-map plug-in: a TMX <tileset> (tile size, image, per-tile properties).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
	public class TileSet
	{
		internal readonly int FirstGid;
		internal readonly string Name;
		readonly int columns;
		readonly int tileCount;
		readonly Dictionary<int, Dictionary<string, string>> tileProperties = new Dictionary<int, Dictionary<string, string>>();

		public int TileWidth { get; private set; }
		public int TileHeight { get; private set; }
		public Texture2D Texture { get; private set; }

		/// <summary>
		/// Reads an embedded tileset. Its image is loaded as a resource next to the map (mapPath plus
		/// the image file name without extension).
		/// </summary>
		internal TileSet(XmlElement node, string mapPath)
		{
			FirstGid = Attr(node, "firstgid");
			Name = node.GetAttribute("name");
			TileWidth = Attr(node, "tilewidth");
			TileHeight = Attr(node, "tileheight");

			XmlElement image = node["image"];
			string source = image.GetAttribute("source");
			Texture = Resources.Load(mapPath + Path.GetFileNameWithoutExtension(source), typeof(Texture2D)) as Texture2D;
			columns = Attr(image, "width") / TileWidth;
			tileCount = columns * (Attr(image, "height") / TileHeight);

			foreach (XmlElement tile in node.GetElementsByTagName("tile"))
			{
				tileProperties[Attr(tile, "id")] = TmxProperties.Read(tile);
			}
		}

		internal bool Holds(int gid)
		{
			return gid >= FirstGid && gid < FirstGid + tileCount;
		}

		/// <summary>A new Tile for the global id (flip bits already removed).</summary>
		internal Tile CreateTile(int gid, SpriteEffects effects)
		{
			int id = gid - FirstGid;
			Rect source = new Rect((id % columns) * TileWidth, (id / columns) * TileHeight, TileWidth, TileHeight);
			Dictionary<string, string> properties;
			if (!tileProperties.TryGetValue(id, out properties))
			{
				properties = new Dictionary<string, string>();
			}
			return new Tile(this, source, properties, effects);
		}

		internal static int Attr(XmlElement node, string name)
		{
			return int.Parse(node.GetAttribute(name), CultureInfo.InvariantCulture);
		}
	}
}
