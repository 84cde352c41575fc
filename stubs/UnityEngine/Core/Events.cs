// Stand-in for the Unity engine: UnityEvent with runtime listeners and persistent (inspector) calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>A call set in the inspector: a method on a target object, with a fixed argument or the event's own.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public object[] arguments;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();
		[NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

		/// <summary>What the inspector holds: target.methodName(arguments), or with the event's arguments when none are given.</summary>
		public void AddPersistentListener(Object target, string methodName, params object[] arguments)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });
		}
		public int GetPersistentEventCount() { return persistentCalls.Count; }
		public void RemoveAllListeners() { runtime.Clear(); }

		protected void InvokeAll(object[] args)
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				if (call.target == null) continue;
				object[] callArgs = call.arguments != null && call.arguments.Length > 0 ? call.arguments : args;
				MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length == callArgs.Length
						&& x.GetParameters().Select((p, i) => callArgs[i] == null || p.ParameterType.IsInstanceOfType(callArgs[i])).All(ok => ok))
					?? call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length == 0);
				if (m == null) { Debug.LogError("No method " + call.methodName + " on " + call.target); continue; }
				// An exception from a call is logged here and the remaining calls still run,
				// whereas in Unity it propagates out of Invoke.
				try { m.Invoke(call.target, m.GetParameters().Length == 0 ? new object[0] : callArgs); }
				catch (TargetInvocationException e) { Engine.ExceptionCount++; Debug.LogException(e.InnerException); }
			}
			foreach (Delegate d in runtime.ToArray())
			{
				try { d.DynamicInvoke(args); }
				catch (TargetInvocationException e) { Engine.ExceptionCount++; Debug.LogException(e.InnerException); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { runtime.Add(call); }
		public void RemoveListener(UnityAction call) { runtime.Remove(call); }
		public void Invoke() { InvokeAll(new object[0]); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { runtime.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { runtime.Remove(call); }
		public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
	}
}
