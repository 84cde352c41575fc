// Stand-in for the Unity engine: ParticleSystem (keeps its settings; no particles are simulated, but it plays for its
// duration and counts as alive while the last-emitted particles would live).
using System;

namespace UnityEngine
{
	/// <summary>A Behaviour here (Unity's is a Component) so that it wakes up with its object and can play on awake.</summary>
	public sealed class ParticleSystem : Behaviour
	{
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
			public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public int maxParticles = 1000;
		[SerializeField] bool emissionEnabled = true;
		[SerializeField] MinMaxCurve emissionRate = new MinMaxCurve(10f);
		[NonSerialized] bool playing;
		[NonSerialized] float playStart;
		[NonSerialized] float stopTime = float.NegativeInfinity;

		public EmissionModule emission { get { return new EmissionModule(this); } }

		/// <summary>Emitting ends at Stop, or after duration when not looping.</summary>
		float EmitEnd { get { return playing ? (loop ? float.PositiveInfinity : playStart + duration) : stopTime; } }
		/// <summary>Playing from Play until Stop; a system that does not loop stops once its duration is over and its particles have died.</summary>
		public bool isPlaying { get { return playing && Time.time < EmitEnd + startLifetime; } }
		public bool IsAlive(bool withChildren) { return Time.time < EmitEnd + startLifetime; }

		public void Play()
		{
			if (isPlaying) return;
			playing = true;
			playStart = Time.time;
		}
		public void Stop()
		{
			if (!playing) return;
			stopTime = Mathf.Min(Time.time, EmitEnd);
			playing = false;
		}

		void OnEnable() { if (playOnAwake) Play(); }
	}
}
