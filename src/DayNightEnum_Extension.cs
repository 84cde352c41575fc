using UnityEngine;

/// <summary>
/// Lighting of a match from its time of day. The map's own "type" property can make it a night
/// map, which is one step darker than the time of day alone.
/// </summary>
public static class DayNightEnum_Extension
{
	/// <summary>
	/// 0 (HIGH_DAY on a day map) to 3 (NIGHT on a night map).
	/// </summary>
	private static int GetDarkness(this DayNightEnum dayNight, bool night)
	{
		int darkness = dayNight == DayNightEnum.HIGH_DAY ? 0 : (dayNight == DayNightEnum.CLASSIC ? 1 : 2);
		return darkness + (night ? 1 : 0);
	}

	/// <summary>
	/// Map lamps shine more as the scene gets darker: from half their intensity in high day to
	/// twice it at night on a night map.
	/// </summary>
	public static void UpdateLight(this DayNightEnum dayNight, Light light, bool night)
	{
		light.intensity *= 0.5f * (1 + dayNight.GetDarkness(night));
	}

	/// <summary>
	/// White in high day (so GameOptions leaves the intensity alone), shading to a dark blue.
	/// </summary>
	public static Color GetAmbientColor(this DayNightEnum dayNight, bool night)
	{
		return Color.Lerp(Color.white, new Color(0.25f, 0.3f, 0.5f), dayNight.GetDarkness(night) / 3f);
	}

	/// <summary>
	/// 1.2 in high day down to 0.6 at night on a night map.
	/// </summary>
	public static float GetAmbientIntensity(this DayNightEnum dayNight, bool night)
	{
		return 1.2f - 0.2f * dayNight.GetDarkness(night);
	}
}
