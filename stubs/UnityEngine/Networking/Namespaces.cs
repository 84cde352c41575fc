// Stand-in for the Unity engine: the UNET namespaces Match and NetworkSystem, which the game imports but does not use.
namespace UnityEngine.Networking.Match
{
	/// <summary>A matchmaking match's address; nothing in the game uses matchmaking.</summary>
	public class MatchInfo { public string address; public int port; }
}

namespace UnityEngine.Networking.NetworkSystem
{
	/// <summary>The built-in error message; the stand-in reports errors through the manager's callbacks.</summary>
	public class ErrorMessage { public int errorCode; }
}
