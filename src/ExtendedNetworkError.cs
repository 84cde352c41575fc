/*
 * Maps NetworkError codes to fixed phrases, each in lowercase and ending with a full stop.
 */
using UnityEngine.Networking;

/// <summary>
/// Readable text for the network error codes shown in the connection error popup.
/// </summary>
public static class ExtendedNetworkError
{
	public static string GetMessage(NetworkError code)
	{
		switch (code)
		{
			// Ok has its own text, so passing the success code gives "no error." rather than the
			// fallback.
			case NetworkError.Ok:				return "no error.";
			case NetworkError.WrongHost:		return "unknown host.";
			case NetworkError.WrongConnection:	return "unknown connection.";
			case NetworkError.WrongChannel:		return "unknown channel.";
			case NetworkError.NoResources:		return "not enough resources (too many connections or messages).";
			case NetworkError.BadMessage:		return "invalid message.";
			case NetworkError.Timeout:			return "the connection timed out.";
			case NetworkError.MessageToLong:	return "message too long.";
			case NetworkError.WrongOperation:	return "operation not allowed now.";
			case NetworkError.VersionMismatch:	return "the server runs another version of the network layer.";
			case NetworkError.CRCMismatch:		return "the server has another network configuration.";
			case NetworkError.DNSFailure:		return "the address could not be resolved.";
			case NetworkError.UsageError:		return "invalid network parameters.";
			// Any code without a case, including an int cast to NetworkError outside the enum,
			// lands here with its number; for example, 99 gives "unknown error (99).".
			default:							return "unknown error (" + (int)code + ").";
		}
	}
}
