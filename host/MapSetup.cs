// The "Game" scene's map: the MapLoader that builds the map chosen in the lobby (GameSession "MapLoader_Filename"),
// with its MapRule. Runs after MatchSetup, whose S_GameManager receives the spawn points.
using UnityEngine;

public static class MapSetup
{
	public static void Build()
	{
		GameObject go = new GameObject("MapLoader");
		MapRule rule = go.AddComponent<MapRule>();
		rule.sGameManager = Object.FindObjectOfType<S_GameManager>();
		rule.particleCollision = MapPrefabs.ParticleCollision;
		rule.grille = MapPrefabs.Grille;
		rule.orangeMapLight = MapPrefabs.OrangeLight;
		rule.redredMapLight = MapPrefabs.RedLight;
		rule.blueredMapLight = MapPrefabs.BlueRedLight;

		MapLoader loader = go.AddComponent<MapLoader>();
		loader.mapRule = rule;
		loader.filename = "Maps/Entrepot";
		// The routes built with the map are those of a gladiator's feet (its MovementCollision), as the bots ask.
		loader.pathfindingSize = new Vector2(0.5f, 0.5f);
	}
}
