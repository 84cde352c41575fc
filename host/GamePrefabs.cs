// Written by its issue.
public static class GamePrefabs
{
	public static void Register()
	{
	}

	public static void Assign(GameData data)
	{
	}
}
