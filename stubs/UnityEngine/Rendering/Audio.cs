// Stand-in for the Unity engine: audio (AudioSource, AudioListener, AudioMixer): they keep their values and play nothing,
// a source counts as playing for its clip's length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		[SerializeField] float volumeField = 1f;
		[SerializeField] float pitchField = 1f;
		[SerializeField] float spatialBlendField;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		public float volume { get { return volumeField; } set { volumeField = Mathf.Clamp01(value); } }
		public float pitch { get { return pitchField; } set { pitchField = Mathf.Clamp(value, -3f, 3f); } }
		/// <summary>0 = 2D, 1 = fully 3D.</summary>
		public float spatialBlend { get { return spatialBlendField; } set { spatialBlendField = Mathf.Clamp01(value); } }

		/// <summary>True from Play until the clip's length has passed (at this pitch, in real time), unless looping; Stop ends it.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null || !isActiveAndEnabled) return false;
				return loop || pitchField == 0 || Time.unscaledTime < startTime + clip.length / Mathf.Abs(pitchField);
			}
		}
		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			playing = clip != null;
			startTime = Time.unscaledTime;
		}
		public void Stop() { playing = false; }

		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() { Stop(); }
	}

	public sealed class AudioListener : Behaviour
	{
		/// <summary>The latest output samples of the given channel: silence, since nothing is played.</summary>
		public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		[NonSerialized] readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		/// <summary>Sets an exposed parameter; the value is kept for GetFloat.</summary>
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
	}
}
