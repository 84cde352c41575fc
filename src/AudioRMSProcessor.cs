using UnityEngine;

/// <summary>
/// Measures the loudness of what is being heard: each frame, the root mean square of the
/// listener's latest output samples.
/// </summary>
public class AudioRMSProcessor : MonoBehaviour
{
	private const int SampleCount = 1024;

	private float[] samples = new float[SampleCount];

	public float RmsValue { get; private set; }

	void Update()
	{
		AudioListener.GetOutputData(samples, 0);

		float sum = 0f;
		for (int i = 0; i < samples.Length; i++)
		{
			sum += samples[i] * samples[i];
		}

		RmsValue = Mathf.Sqrt(sum / samples.Length);
	}
}
