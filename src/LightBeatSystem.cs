/*
 * Each frame, scales the audio RMS level by rmsPower and by the inverse of the master volume, then
 * triggers beats at random on the LightBeatReceivers, which a coroutine finds again every two
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class LightBeatSystem : MonoBehaviour {

	private AudioRMSProcessor processor;

	public float randomBeat = 0.5f;
	public float rmsPower = 2f;

	LightBeatReceiver[] lights = new LightBeatReceiver[0];

	void Start () {
		processor = FindObjectOfType<AudioRMSProcessor>();
		StartCoroutine(GetLights());
	}
	
	void Update () {
		var volMax = (MusicData.INSTANCE.musicMasterVolume > 0) ? MusicData.INSTANCE.musicMasterVolume : SoundsData.INSTANCE.soundMasterVolume;
		// If both master volumes are zero, the multiplier becomes 0, so power is 0 and no division
		// happens.
		var power = processor.RmsValue * rmsPower * ((volMax > 0) ? 1f / volMax : 0f);
		
		foreach (var light in lights) {
			if (light != null) {
				light.speedRatio = 1.25f + 0.25f * MusicData.INSTANCE.currentMusicLevel;
				light.variation = 1.25f + 0.25f * MusicData.INSTANCE.currentMusicLevel;
				if (Random.Range(0f, 1f) < randomBeat) {
					light.OnBeat(power);
				}
			}
		}
	}
	
	IEnumerator GetLights() {
		while (true) {
			lights = FindObjectsOfType<LightBeatReceiver>();
			yield return new WaitForSeconds(2f);
		}
	}
}
