using UnityEngine;

/// <summary>
/// A light that flares on the music's beats (sent by LightBeatSystem): a beat lifts its intensity
/// above the resting value by up to variation, and the flare fades back at speedRatio per second.
/// </summary>
public class LightBeatReceiver : MonoBehaviour
{
	public Light lightComp;
	public float speedRatio = 1f;
	public float variation = 1f;

	private bool lightConfiguration = false;
	private float baseIntensity;
	private float flare;

	void Start()
	{
		if (lightComp == null)
		{
			lightComp = GetComponent<Light>();
		}
	}

	void Update()
	{
		if (lightComp == null)
			return;

		if (!lightConfiguration)
		{
			lightConfiguration = true;
			baseIntensity = lightComp.intensity;
		}

		flare = Mathf.Max(0f, flare - Time.deltaTime * speedRatio);
		lightComp.intensity = baseIntensity + flare;
	}

	/// <summary>
	/// power is the music's loudness, about 0 (silent) to 1 (loud).
	/// </summary>
	public void OnBeat(float power)
	{
		flare = Mathf.Max(flare, Mathf.Clamp01(power) * variation);
	}
}
