// Written by its issue.
public static class MapSetup
{
	public static void Build()
	{
	}
}
