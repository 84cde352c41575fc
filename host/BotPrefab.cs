// The bot player: the "Player" object S_GameManager.WarmUpGame makes for a lobby bot slot (PlayerData,
// PlayerNetwork, ModifierSystem) with its mind: the AIRule behaviour tree that ArtificialIntelligence runs every
// updateDelay, and the Pathfinding2D it walks by over the map's routes (the gladiator's "AIView" is its sight).
using UnityEngine;

public static class BotPrefab
{
	public static GameObject Build()
	{
		return Engine.BuildPrefab("Bot", go =>
		{
			PlayerPrefabs.AddPlayerParts(go);
			go.AddComponent<Pathfinding2D>();
			AIRule rule = go.AddComponent<AIRule>();
			go.AddComponent<ArtificialIntelligence>().aiRule = rule;
		});
	}
}
