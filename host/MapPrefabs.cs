// Written by its issue.
public static class MapPrefabs
{
	public static void Register()
	{
	}
}
