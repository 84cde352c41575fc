// Replacement of the X_UniTMX tile-map plug-in: a TMX map read from its XML, and the pathfinding view of it.
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
	/// <summary>
	/// Map units: tile (x, y) is centred on (x, y), y counting up from the bottom row, as the map
	/// loader places it in the world.
	/// </summary>
	public class Map : IPathfindingMap
	{
		Dictionary<string, string> properties;

		public string Filename { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public int TileWidth { get; private set; }
		public int TileHeight { get; private set; }
		public List<TileSet> TileSets { get; private set; }
		/// <summary>Tile layers in file order (object groups are not read).</summary>
		public List<Layer> Layers { get; private set; }

		/// <summary>One material per tileset (the tileset texture with the map shader), and its shadow twin at the same index.</summary>
		public List<Material> materials;
		public List<Material> shadowMaterials;

		/// <summary>Set by the map loader.</summary>
		public IMapRule MapRule { get; set; }
		public GameObject MapObject { get; set; }

		/// <summary>
		/// Reads an orthogonal map with embedded tilesets. Tileset images load as resources under
		/// mapPath; fullPath and parent are not used (nothing is read from disk directly and the
		/// loader builds the scene objects).
		/// </summary>
		public Map(string filename, XmlDocument document, bool makeUnique, string fullPath, string mapPath, GameObject parent, Shader shader)
		{
			Filename = filename;
			XmlElement root = document.DocumentElement;
			Width = TileSet.Attr(root, "width");
			Height = TileSet.Attr(root, "height");
			TileWidth = TileSet.Attr(root, "tilewidth");
			TileHeight = TileSet.Attr(root, "tileheight");
			properties = TmxProperties.Read(root);

			TileSets = new List<TileSet>();
			materials = new List<Material>();
			shadowMaterials = new List<Material>();
			Layers = new List<Layer>();
			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				if (element.Name == "tileset")
				{
					TileSet tileSet = new TileSet(element, mapPath);
					TileSets.Add(tileSet);

					Material material = new Material(shader);
					material.mainTexture = tileSet.Texture;
					materials.Add(material);

					Material shadow = new Material(shader);
					shadow.mainTexture = tileSet.Texture;
					shadow.color = new Color(0f, 0f, 0f, 0.5f);
					shadowMaterials.Add(shadow);
				}
				else if (element.Name == "layer")
				{
					Layers.Add(new TileLayer(element, TileSets, makeUnique));
				}
			}
		}

		public string GetPropertyAsString(string name)
		{
			return TmxProperties.AsString(properties, name);
		}

		/// <summary>
		/// The tile positions around a point: the whole-number x and y just below and above it
		/// (one only when it is whole), so up to four positions. They may lie outside the map.
		/// </summary>
		public List<Vector2> GetNearestMapPositions(Vector2 position)
		{
			List<Vector2> nearest = new List<Vector2>(4);
			float x0 = Mathf.Floor(position.x), x1 = Mathf.Ceil(position.x);
			float y0 = Mathf.Floor(position.y), y1 = Mathf.Ceil(position.y);
			nearest.Add(new Vector2(x0, y0));
			if (y1 != y0) nearest.Add(new Vector2(x0, y1));
			if (x1 != x0)
			{
				nearest.Add(new Vector2(x1, y0));
				if (y1 != y0) nearest.Add(new Vector2(x1, y1));
			}
			return nearest;
		}

		public bool IsAccessible(double mapX, double mapY, double step, DirectionState direction, Vector2 characterSize)
		{
			return MapRule.IsAccessible(this, mapX, mapY, step, direction, characterSize);
		}

		public int GetMapWidth()
		{
			return Width;
		}

		public int GetMapHeight()
		{
			return Height;
		}

		/// <summary>
		/// The object's position on the pathfinding grid (PathfindingEngine.PATHFINDING_STEP), kept
		/// inside the map. With nearAccessibleWay, a point its body cannot stand on is replaced by the
		/// closest one within two tiles that it can (if any).
		/// </summary>
		public Vector2 GetMapPositionFromGameObject(GameObject gameObject, bool nearAccessibleWay)
		{
			double step = PathfindingEngine.PATHFINDING_STEP;
			Vector3 world = gameObject.transform.position;
			Vector2 position = SnapToGrid(world.x, world.y, step);
			if (!nearAccessibleWay)
				return position;

			Vector2 size = Tools.GetCollisionSize(gameObject);
			if (IsAccessible(position.x, position.y, step, DirectionState.NONE, size))
				return position;

			int range = (int)(2 / step);
			Vector2 best = position;
			float bestDistance = float.MaxValue;
			for (int i = -range; i <= range; i++)
			{
				for (int j = -range; j <= range; j++)
				{
					Vector2 candidate = SnapToGrid(position.x + i * step, position.y + j * step, step);
					float distance = (candidate - new Vector2(world.x, world.y)).sqrMagnitude;
					if (distance < bestDistance && IsAccessible(candidate.x, candidate.y, step, DirectionState.NONE, size))
					{
						best = candidate;
						bestDistance = distance;
					}
				}
			}
			return best;
		}

		/// <summary>Rounds to the nearest grid point, between 0 and the last point before the map's width or height.</summary>
		Vector2 SnapToGrid(double x, double y, double step)
		{
			double gx = Math.Min(Math.Max(Math.Round(x / step) * step, 0), Width - step);
			double gy = Math.Min(Math.Max(Math.Round(y / step) * step, 0), Height - step);
			return new Vector2((float)gx, (float)gy);
		}
	}
}
