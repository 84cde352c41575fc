// Written by its issue.
public static class PlayerPrefabs
{
	public static void Register()
	{
	}
}
