// Stand-in for the Unity engine: Animator (keeps its parameter values; its one state of 1 s runs on the game clock) and
// AnimationCurve (keeps its keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] float stateStart;

		/// <summary>True once the animator has woken up on an active object.</summary>
		public bool isInitialized { get { return awoken && isActiveAndEnabled; } }

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		/// <summary>Sets the trigger; nothing consumes it here, as no transition runs.</summary>
		public void SetTrigger(string name) { parameters[name] = true; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }

		/// <summary>The current state of a layer: a state of 1 s that started when the animator was enabled.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = Time.time - stateStart };
		}

		void OnEnable() { stateStart = Time.time; }
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
