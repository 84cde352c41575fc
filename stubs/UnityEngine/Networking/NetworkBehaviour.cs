// Stand-in for the Unity engine: NetworkBehaviour (network roles, SyncVar dirty bits, serialization hooks) and NetworkCRC.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
		static readonly Dictionary<int, CmdDelegate> syncListDelegates = new Dictionary<int, CmdDelegate>();

		[NonSerialized] uint dirtyBits;

		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
		public bool isServer { get { return Identity.isServer; } }
		public bool isClient { get { return Identity.isClient; } }
		public bool isLocalPlayer { get { return Identity.isLocalPlayer; } }
		public bool hasAuthority { get { return Identity.hasAuthority; } }
		public bool localPlayerAuthority { get { return Identity.localPlayerAuthority; } }
		public NetworkInstanceId netId { get { return Identity.netId; } }
		public short playerControllerId { get { return Identity.playerControllerId; } }
		public NetworkConnection connectionToClient { get { return Identity.connectionToClient; } }
		public NetworkConnection connectionToServer { get { return Identity.connectionToServer; } }

		/// <summary>The bits of the SyncVars changed since the last send.</summary>
		protected uint syncVarDirtyBits { get { return dirtyBits; } }
		public void SetDirtyBit(uint dirtyBit) { dirtyBits |= dirtyBit; }
		/// <summary>What a SyncVar setter does: a changed value is stored and its bit marked dirty.</summary>
		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			SetDirtyBit(dirtyBit);
			fieldValue = value;
		}

		protected static void RegisterSyncListDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { syncListDelegates[cmdHash] = func; }

		/// <summary>Writes the object's state (all of it, or the dirty part); true when something was written.</summary>
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
		public virtual int GetNetworkChannel()
		{
			NetworkSettingsAttribute settings = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute));
			return settings != null ? settings.channel : 0;
		}

		/// <summary>Spawn callbacks, in Unity's order: OnStartServer, OnStartAuthority, OnStartClient, OnStartLocalPlayer.</summary>
		public virtual void OnStartServer() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
	}

	/// <summary>The network scripts and their channels, as each class registers itself.</summary>
	public static class NetworkCRC
	{
		static readonly Dictionary<string, int> scripts = new Dictionary<string, int>();
		public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
	}
}
