// The prefabs of the build, written in code and registered under their Resources paths.
public static class Prefabs
{
	public static void Register()
	{
		PlayerPrefabs.Register();
		MapPrefabs.Register();
		GamePrefabs.Register();
		SkillPrefabs.Register();
	}

	/// <summary>GameData's prefab references, as its inspector holds them.</summary>
	public static void Assign(GameData data)
	{
		GamePrefabs.Assign(data);
		SkillPrefabs.Assign(data);
	}
}
