// Written by its issue.
public static class MultiplayerScene
{
	public static void Build()
	{
		BootScene.MainCamera();
	}
}
