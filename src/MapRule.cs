/*
 * Builds gameplay objects while a tiled map loads and answers walkability queries against it. The
 * loader calls ApplyRuleOnMapStart first, which sizes the obstacle and collider grids and shuffles
 * the power-up order. ApplyRuleOnTile then runs per tile, spawning lights, crates, bushes and
 * colliders and marking blocked cells. ApplyRuleOnMapEnd trims colliders and applies lighting and
 * color settings. Crates, bushes, power-up spawners and spawn positions are created only on the
 * network server, and IsAccessible reads the obstacle grid filled during loading.
 */
using UnityEngine;
using System;
using X_UniTMX;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityStandardAssets.ImageEffects;

public class MapRule : IMapRule {
	public S_GameManager sGameManager;
	/// <summary>
	/// Indexed by rounded tile x and y; true where a collider, grille or crate was placed while
	/// tiles loaded, and read by IsAccessible.
	/// </summary>
	private bool[,] obstaclePosition;

	// Layers
	public BoxCollider2D particleCollision;
	private GameObject lightLayer;

	public GameObject orangeMapLight;
	public GameObject redredMapLight;
	public GameObject blueredMapLight;

	public GameObject grille;

	private GameObject particleCollisionLayer;

	/// <summary>
	/// Order received from server or generated on host for powerUpS
	/// </summary>
	private PowerUpTypeEnum[] powerUpTypeOrders;

	/// <summary>
	/// Id of the current order given to the current spawner
	/// Used by host (dedicated server included)
	/// </summary>
	private int powerUpTypeId;

	/// <summary>
	/// Colliders from the collision layer by cell, kept so ApplyRuleOnMapEnd can shrink those with
	/// no collider in the cell at y - 1.
	/// </summary>
	private BoxCollider2D[,] particleCollisions;

	public override void ApplyRuleOnMapStart (Map mapData, GameObject mapObject) {
		obstaclePosition = new bool[mapData.Width, mapData.Height];
		// Tiles sit centered on integer coordinates, so a 20-wide map gets center 9.5 and bounds
		// from -0.6 to 19.6, a 0.1 margin past each outer tile edge.
		Camera.main.GetComponent<CameraPlayer>().cameraBounds = new Bounds(new Vector3(mapData.Width/2f - 0.5f, mapData.Height/2f - 0.5f, 0), new Vector3(mapData.Width + 0.2f, mapData.Height + 0.2f, 0));

		//Initialisation des powerUpS
		Array powerUpTypes = Enum.GetValues(typeof(PowerUpTypeEnum));
		powerUpTypeOrders = new PowerUpTypeEnum[powerUpTypes.Length];

		List<int> typeIndexList = new List<int>();
		for (int i = 0; i < powerUpTypes.Length; ++i) {
			typeIndexList.Add(i);
		}
		
		// Each pass draws a random remaining index and removes it by value, which works because
		// the list holds each index once; the result is a random permutation of every enum value.
		for (int i = 0; i < powerUpTypes.Length ; ++i) {
			int randIndex = typeIndexList[UnityEngine.Random.Range(0, typeIndexList.Count)];
			typeIndexList.Remove(randIndex);
			powerUpTypeOrders[i] = (PowerUpTypeEnum) powerUpTypes.GetValue(randIndex);
		}
		
		particleCollisionLayer = new GameObject("ParticleCollisionLayer");
		particleCollisionLayer.transform.position = new Vector3(0, 0, 0);
		particleCollisions = new BoxCollider2D[mapData.Width, mapData.Height];

		// Layers
		lightLayer = new GameObject("LightLayer");
		lightLayer.transform.position = new Vector3(0, 0, 0);
		
		Bush.Reset();
		PathfindingEngine.CleanCachedRoutes();
	}

	public override void ApplyRuleOnLayer (Map map, Layer layerData, GameObject layerObject) {
		// Layers flagged with the walllayer property get the WallLayer tag; others keep their tag.
		if (layerData.GetPropertyAsBoolean("walllayer")) {
			layerObject.tag = "WallLayer";
		}
	}

	public override TileMapState ApplyRuleOnTile (Map map, Tile tileData, Vector3 position, TileLayer tileLayer) {
		// A tile with a non-empty light property stays a map tile even when its color is none of
		// the three recognized values and no light is created.
		if (tileData.GetPropertyAsString("light").Length > 0) {
			string lightColor = tileData.GetPropertyAsString("light").ToLower();

			int lightRotation = tileData.GetPropertyAsInt("lrot");

			bool isLight = lightColor == "on" || lightColor == "red"
				|| lightColor == "bluered";
			
			if (isLight) {
				GameObject light;

				if (lightColor == "red")
					light = redredMapLight;
				else if (lightColor == "bluered")
					light = blueredMapLight;
				else
					light = orangeMapLight;
				
				GameObject lightInstance = Instantiate(light, position.Duplicate(-1), Quaternion.Euler(new Vector3(0, 0, lightRotation))) as GameObject;

				lightInstance.transform.parent = lightLayer.transform;
				
				Light[] lights = lightInstance.GetComponentsInChildren<Light>();
				foreach (Light l in lights)
					GameState.INSTANCE.MapDayNight.UpdateLight(l, map.GetPropertyAsString("type") == "night");
			}

			return TileMapState.MAP;
		} else if (tileData.GetPropertyAsString("type") == "spawn") {
			if (NetworkServer.active) sGameManager.SpawnPositions.Add(position);

			return TileMapState.NONE;
		}

		// Crate-type tiles spawn their object when the server rolls 0 to 89 out of 0 to 99, a 90%
		// chance; tiles that miss stay empty and are not marked as obstacles.
		int spawnProbability = 90;

		if (tileData.GetPropertyAsString("type") == "caisse") {
			if (NetworkServer.active) {
				if (UnityEngine.Random.Range(0, 100) < spawnProbability) {
					SpawnCaisse(1, tileLayer, position);
				}
			}
			
			return TileMapState.NONE;
		} else if (tileData.GetPropertyAsString("type") == "poubelle") {
			if (NetworkServer.active) {
				if (UnityEngine.Random.Range(0, 100) < spawnProbability) {
					SpawnCaisse(2, tileLayer, position);
				}
			}
			
			return TileMapState.NONE;
		} else if (tileData.GetPropertyAsString("type") == "caissemetal") {
			if (NetworkServer.active) {
				if (UnityEngine.Random.Range(0, 100) < spawnProbability) {
					SpawnCaisse(3, tileLayer, position);
				}
			}
			
			return TileMapState.NONE;
		} else if (tileData.GetPropertyAsString("type") == "powerup") {
			if (NetworkServer.active) {
				GameObject spawnerPowerup = Instantiate(Resources.Load("Prefabs/MapContent/SpawnerPowerUp"), position, Quaternion.identity) as GameObject;
				PowerUpSpawner powerUpSpawner = spawnerPowerup.GetComponent<PowerUpSpawner>();
				
				powerUpSpawner.spawnOnStart = true;
				powerUpSpawner.prefabsToSpawn = new GameObject[]{Resources.Load("Prefabs/MapContent/PowerUpLoot") as GameObject};
				powerUpSpawner.uniqueSpawn = true;
				
				// Spawners take types from the shuffled order in turn, wrapping by the modulo, so
				// with four types the fifth spawner repeats the first type.
				powerUpSpawner.type = powerUpTypeOrders[powerUpTypeId];
				
				powerUpTypeId++;
				powerUpTypeId%=powerUpTypeOrders.Length;
			}
			
			return TileMapState.NONE;
		} else if (tileData.GetPropertyAsString("type") == "bush") {
			if (NetworkServer.active) {
				GameObject bush = Instantiate(Resources.Load("Prefabs/MapContent/Bush"), position, Quaternion.identity) as GameObject;
				bush.GetComponent<Bush>().Networkposition = tileData.GetPropertyAsInt("position");
				
				NetworkServer.Spawn(bush);
			}
			
			// Set on every peer, while the bush object itself is only instantiated and
			// network-spawned by the server.
			Bush.zLayer = position.z;
			return TileMapState.NONE;
		} else if ((tileData.GetPropertyAsString("grille").Length > 0
		          && tileData.GetPropertyAsString("grille") == "on")
		          || tileLayer.Name.ToLower().Equals("grillecollision")) {
			
			float w = tileData.GetPropertyAsFloat("colh");
			float h = tileData.GetPropertyAsFloat("colv");
			
			float dx = tileData.GetPropertyAsFloat("colx");
			float dy = tileData.GetPropertyAsFloat("coly");
			
			// This places the box relative to the tile edge: with colh 0.5 and colx 0 the center
			// moves 0.25 left, so the box's left side meets the tile's left side. Unlike the
			// collision branch, zero sizes are kept as they are.
			dx -= (1 - w)/2.0f;
			dy += (1 - h)/2.0f;
			
			GameObject colision = Instantiate(grille, position, Quaternion.identity) as GameObject;
			colision.transform.parent = tileLayer.LayerGameObject.transform;
			colision.isStatic = true;
			
			colision.GetComponent<BoxCollider2D>().offset = new Vector2(dx, dy);
			colision.GetComponent<BoxCollider2D>().size = new Vector2(w, h);

			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			
			// Tiles on the grillecollision layer add only the collider; grille-flagged tiles on
			// other layers return OBJECT.
			return tileLayer.Name.ToLower().Equals("grillecollision") ? TileMapState.NONE : TileMapState.OBJECT;
		} else if (tileLayer.Name.ToLower().Equals("collision")) {
			BoxCollider2D colision = Instantiate(particleCollision, position, Quaternion.identity) as BoxCollider2D;
			colision.transform.parent = particleCollisionLayer.transform;
			colision.transform.localPosition = position;
			colision.gameObject.isStatic = true;

			float dx = tileData.GetPropertyAsFloat("colx");
			float dy = tileData.GetPropertyAsFloat("coly");
			float w = tileData.GetPropertyAsFloat("colh");
			float h = tileData.GetPropertyAsFloat("colv");

			// A zero size means a full tile. Here coly is negated, unlike in the grille branch, so
			// coly 0.2 at full size gives an offset of (colx, -0.2).
			w = w != 0 ? w : 1;
			h = h != 0 ? h : 1;
			
			colision.offset = new Vector2(dx - (1 - w)/2.0f, -dy + (1 - h)/2.0f);
			colision.size = new Vector2(w, h);
			
			particleCollisions[(int) position.x, (int) position.y] = colision;
			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			
			return TileMapState.NONE;
		}

		return TileMapState.MAP;
	}

	public override void ApplyRuleOnTileObject (Map map, Tile tileData, GameObject gameObject, TileLayer tileLayer) {
		if (gameObject.name.Contains("Collider")) {
			gameObject.layer = LayerMask.NameToLayer("Wall");
		}
	}

	public override void ApplyRuleOnMapEnd (Map mapData, GameObject mapObject, MapLoader mapLoader) {
		PowerUpSpawner.RefreshSpawnerList();

		RenderSettings.ambientLight = GameState.INSTANCE.MapDayNight.GetAmbientColor(mapData.GetPropertyAsString("type") == "night");
		RenderSettings.ambientIntensity = GameState.INSTANCE.MapDayNight.GetAmbientIntensity(mapData.GetPropertyAsString("type") == "night");


		for(int x = 0; x < mapData.Width; ++x) {
			for(int y = 0; y < mapData.Height; ++y) {
				BoxCollider2D colision = particleCollisions[x, y];
				if (colision == null) continue;
				
				bool isAbove = false;
				// Row 0 is never trimmed. When the cell at y - 1 has no collider, 75% of the
				// height is cut and the center rises by half the cut, which keeps the top edge
				// fixed: height 1 becomes 0.25 with the center 0.375 higher.
				if (y > 0) isAbove = particleCollisions[x, y -1] == null;
				
				float h = colision.size.y;
				if (isAbove) {
					var hr = h * 0.75f;
					colision.size = new Vector2(colision.size.x, colision.size.y - hr);
					colision.offset = new Vector2(colision.offset.x, colision.offset.y + hr / 2);
				}
			}
		}

		// Each of the letters r, g and b in the property resets that channel to a 0-to-1 ease
		// curve, and s sets saturation to 0.75; nothing changes without ColorCorrectionCurves on
		// the main camera.
		if (mapData.GetPropertyAsString("colorcorrection") != null) {
			var colorCorrection = Camera.main.GetComponent<ColorCorrectionCurves>();
			if (colorCorrection != null) {
				if (mapData.GetPropertyAsString("colorcorrection").Contains("r")) {
					colorCorrection.redChannel = AnimationCurve.EaseInOut(0, 0, 1, 1);
				}
				if (mapData.GetPropertyAsString("colorcorrection").Contains("g")) {
					colorCorrection.greenChannel = AnimationCurve.EaseInOut(0, 0, 1, 1);
				}
				if (mapData.GetPropertyAsString("colorcorrection").Contains("b")) {
					colorCorrection.blueChannel = AnimationCurve.EaseInOut(0, 0, 1, 1);
				}
				if (mapData.GetPropertyAsString("colorcorrection").Contains("s")) {
					colorCorrection.saturation = 0.75f;
				}
			}
		}

		GameOptions.UpdateLights(true);
	}

	public override bool IsAccessible (Map mapData, double mapX, double mapY, double step, DirectionState direction, Vector2 characterSize) {
		// Samples lie step apart and reach (n - 1) steps each way, so there are 2n - 1 per axis:
		// size 0.8 with step 0.5 gives n = 2 and offsets -0.5, 0 and 0.5. For a positive step, at
		// least one sample is taken.
		int nbStepsX = Mathf.CeilToInt((characterSize.x + 0.1f) / (float)step);
		int nbStepsY = Mathf.CeilToInt((characterSize.y + 0.1f) / (float)step);

		nbStepsX = nbStepsX < 1 ? 1 : nbStepsX;
		nbStepsY = nbStepsY < 1 ? 1 : nbStepsY;
		
		// The tested box stays centered on the original position with a 0.1 margin; the samples
		// only choose which nearby cells get checked.
		Bounds characterBounds = new Bounds(new Vector3((float) mapX, (float) mapY, 0), new Vector3(characterSize.x + 0.1f, characterSize.y + 0.1f, 0));
		
		for (double stepX = -step * (nbStepsX - 1); stepX <= step * (nbStepsX - 1) ; stepX+= step) {
			for (double stepY = -step * (nbStepsY - 1); stepY <= step * (nbStepsY - 1) ; stepY+= step) {
				double characterX = mapX + stepX;
				double characterY = mapY + stepY;

				var nearest = mapData.GetNearestMapPositions(new Vector2((float) characterX, (float) characterY));

				for (int i = 0; i < nearest.Count; ++i) {
					var near = nearest[i];

					// Any neighbouring cell outside the map makes the position inaccessible.
					if (near.x < 0 || near.y < 0 || near.x > mapData.Width - 1 || near.y > mapData.Height - 1) {
						return false;
					}

					if (!obstaclePosition[Mathf.RoundToInt(near.x), Mathf.RoundToInt(near.y)]) continue;

					// An obstacle cell blocks only when its full 1x1 square overlaps the character
					// box, whatever its actual collider size.
					Bounds positionBounds = new Bounds(new Vector3(near.x, near.y, 0), new Vector3(1, 1, 0));

					// Existing collider
					if (positionBounds.Intersects(characterBounds)) {
						return false;
					}
				}
			}
		}

		return true;
	}

	private void SpawnCaisse(int type, TileLayer tileLayer, Vector3 position) {
		GameObject caisse = null;

		// A nonzero boxModes overrides the tile's type: 1 gives type 5, 2 gives type 3 and 3 gives
		// type 4, while other values keep the tile's type.
		if (GameState.INSTANCE.boxModes > 0) {
			if (GameState.INSTANCE.boxModes == 1) {
				type = 5;
			} else if (GameState.INSTANCE.boxModes == 2) {
				type = 3;
			} else if ( GameState.INSTANCE.boxModes == 3) {
				type = 4;
			}
		}

		// Every spawned type marks its cell as an obstacle; a type outside 1 to 5 spawns nothing.
		switch (type) {
			case 1:
			caisse = Instantiate(Resources.Load("Prefabs/MapContent/Caisse/SpawnerCaisse"), position, Quaternion.identity) as GameObject;
			caisse.transform.parent = tileLayer.LayerGameObject.transform;
			
			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			break;
			
		case 2:
			caisse = Instantiate(Resources.Load("Prefabs/MapContent/Caisse/SpawnerPoubelle"), position, Quaternion.identity) as GameObject;
			caisse.transform.parent = tileLayer.LayerGameObject.transform;
			
			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			break;
			
		case 3:
			caisse = Instantiate(Resources.Load("Prefabs/MapContent/Caisse/SpawnerCaisseMetal"), position, Quaternion.identity) as GameObject;
			caisse.transform.parent = tileLayer.LayerGameObject.transform;
			
			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			break;
			
		case 4:
			caisse = Instantiate(Resources.Load("Prefabs/MapContent/Caisse/SpawnerCaisseExplosif"), position, Quaternion.identity) as GameObject;
			caisse.transform.parent = tileLayer.LayerGameObject.transform;
			
			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			break;

		case 5:
			caisse = Instantiate(Resources.Load("Prefabs/MapContent/Caisse/SpawnerCaisseOnly"), position, Quaternion.identity) as GameObject;
			caisse.transform.parent = tileLayer.LayerGameObject.transform;

			obstaclePosition[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)] = true;
			break;
		}
	}
}
