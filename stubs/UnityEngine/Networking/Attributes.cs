// Stand-in for the Unity engine: the UNET script attributes (SyncVar, Command, ClientRpc, Server, NetworkSettings).
// Host mode needs no code weaving: [Command] and [ClientRpc] methods are ordinary calls, [SyncVar] fields plain fields.
using System;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SyncVarAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ClientRpcAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ServerAttribute : Attribute { }

	/// <summary>Channel and send interval of a NetworkBehaviour class (read by GetNetworkChannel).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NetworkSettingsAttribute : Attribute
	{
		public int channel;
		public float sendInterval = 0.1f;
	}
}
