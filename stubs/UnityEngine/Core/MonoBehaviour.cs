// Stand-in for the Unity engine: MonoBehaviour, coroutines and their yield instructions, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// On an inactive GameObject the first step ends the coroutine without a message,
			// whereas Unity refuses to start it and logs an error.
			Coroutine c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Step(Engine.Phase.Update);
			return c;
		}
		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.Send(this, methodName, new object[0]));
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.Root == routine) c.done = true;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true; }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, at = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == this && i.method == methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0.9f; } }
		/// <summary>
		/// Setting this false does not hold back the load here, unlike Unity, where the scene then
		/// waits at progress 0.9 until it is set true.
		/// </summary>
		public bool allowSceneActivation = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		Engine.Phase waitPhase = Engine.Phase.Update;
		float waitUntil, waitUntilRealtime;
		Coroutine waitCoroutine;
		AsyncOperation waitOperation;
		int stepFrame = -1;
		internal IEnumerator Root { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Root = routine; stack.Push(routine); }

		internal bool Ready(Engine.Phase phase)
		{
			if (done || phase != waitPhase || (phase == Engine.Phase.Update && stepFrame == Time.frameCount)) return false;
			if (waitCoroutine != null && !waitCoroutine.done) return false;
			if (waitOperation != null && !waitOperation.isDone) return false;
			return Time.time >= waitUntil && Time.realtimeSinceStartup >= waitUntilRealtime;
		}

		internal void Step(Engine.Phase phase)
		{
			stepFrame = Time.frameCount;
			waitPhase = Engine.Phase.Update; waitUntil = 0; waitUntilRealtime = 0; waitCoroutine = null; waitOperation = null;
			while (!done)
			{
				if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine) waitCoroutine = (Coroutine)y;
				else if (y is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForSecondsRealtime) waitUntilRealtime = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).seconds;
				else if (y is WaitForEndOfFrame) waitPhase = Engine.Phase.EndOfFrame;
				else if (y is WaitForFixedUpdate) waitPhase = Engine.Phase.Fixed;
				else if (y is AsyncOperation) waitOperation = (AsyncOperation)y;
				return;
			}
		}
	}
}
