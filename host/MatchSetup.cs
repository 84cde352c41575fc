// Written by its issue.
public static class MatchSetup
{
	public static void Build()
	{
		BootScene.MainCamera();
	}
}
