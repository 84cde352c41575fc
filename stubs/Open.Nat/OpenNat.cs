// Stand-in for the Open.NAT router (UPnP/PMP port mapping) library: this machine has no router, so discovery finds no device.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Open.Nat
{
	[Flags]
	public enum PortMapper
	{
		Pmp = 1,
		Upnp = 2
	}

	public enum Protocol
	{
		Tcp,
		Udp
	}

	public class Mapping
	{
		public Protocol Protocol { get; private set; }
		public int PrivatePort { get; private set; }
		public int PublicPort { get; private set; }
		public string Description { get; private set; }

		public Mapping(Protocol protocol, int privatePort, int publicPort)
			: this(protocol, privatePort, publicPort, string.Empty)
		{
		}

		public Mapping(Protocol protocol, int privatePort, int publicPort, string description)
		{
			Protocol = protocol;
			PrivatePort = privatePort;
			PublicPort = publicPort;
			Description = description;
		}
	}

	/// <summary>A router found on the network. None is ever found here.</summary>
	public abstract class NatDevice
	{
		public abstract Task<IPAddress> GetExternalIPAsync();
		public abstract Task CreatePortMapAsync(Mapping mapping);
		public abstract Task DeletePortMapAsync(Mapping mapping);
		public abstract Task<IEnumerable<Mapping>> GetAllMappingsAsync();
	}

	public class NatDeviceNotFoundException : Exception
	{
		public NatDeviceNotFoundException()
			: base("No NAT device found")
		{
		}
	}

	public class NatDiscoverer
	{
		/// <summary>
		/// Searches the given port mappers for a router. There is none on this machine: the task
		/// faults at once with NatDeviceNotFoundException (a caller's Wait throws it inside an
		/// AggregateException).
		/// </summary>
		public Task<NatDevice> DiscoverDeviceAsync(PortMapper portMapper, CancellationTokenSource cancellationTokenSource)
		{
			return Task.FromException<NatDevice>(new NatDeviceNotFoundException());
		}
	}
}
