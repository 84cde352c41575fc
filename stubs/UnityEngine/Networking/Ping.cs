// Stand-in for the Unity engine: Ping, a real round trip to an address, timed on a background task.
// It is the time a TCP connection attempt takes to be answered (accepted or refused), on port 7777 or the one after a colon.
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		/// <summary>Real milliseconds isDone may wait for the answer: simulated frames run faster than the wall clock.</summary>
		const int Patience = 50;
		readonly Task<int> round;

		public Ping(string address)
		{
			string[] parts = address.Split(':');
			string host = parts[0];
			int port = parts.Length > 1 ? int.Parse(parts[1]) : 7777;
			round = Task.Run(() => Measure(host, port));
		}

		/// <summary>Milliseconds, or -1 when no answer came (the attempt failed other than by a refusal, or timed out).</summary>
		static int Measure(string host, int port)
		{
			Stopwatch watch = Stopwatch.StartNew();
			using (TcpClient tcp = new TcpClient())
			{
				try { tcp.Connect(host, port); }
				catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionRefused) { }
				catch (SocketException) { return -1; }
			}
			return (int)watch.ElapsedMilliseconds;
		}

		/// <summary>True once an answer came; never for an address that does not answer.</summary>
		public bool isDone { get { return round.Wait(Patience) && round.Result >= 0; } }
		/// <summary>The round trip in milliseconds once done, else -1.</summary>
		public int time { get { return round.IsCompleted ? round.Result : -1; } }
		public void DestroyPing() { }
	}
}
