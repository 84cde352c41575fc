// The "Game" scene: the map (MapSetup) and the match's managers, camera and HUD (MatchSetup).
public static class GameScene
{
	public static void Build()
	{
		MatchSetup.Build();
		MapSetup.Build();
	}
}
