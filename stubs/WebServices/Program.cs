// Stand-in for the game's web services: the master server (register, unregister, list, kept in memory), the version service and the external-IP service, on 127.0.0.1.
// Usage: dotnet run --project stubs/WebServices -- PORT VERSION [LINK]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

public static class Program
{
	class Entry { public int id; public string ip; public int port, connectedPlayers, playerLimit; public string gameName; }

	static readonly Dictionary<int, Entry> servers = new Dictionary<int, Entry>();
	static int nextId = 1;
	static string version, link;

	public static int Main(string[] args)
	{
		int port;
		if (args.Length < 2 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: WebServices PORT VERSION [LINK]");
			return 2;
		}
		version = args[1];
		link = args.Length > 2 ? args[2] : "http://versions.example/download";

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("Listening on http://127.0.0.1:" + port + "/ (version '" + version + "')");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try { Answer(context); }
			catch (Exception e) { Console.Error.WriteLine(e.Message); }
			finally { context.Response.Close(); }
		}
	}

	/// <summary>Routes by path: the game's three host names all point at this one program.</summary>
	static void Answer(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string path = request.Url.AbsolutePath.TrimEnd('/');
		IPAddress caller = request.RemoteEndPoint.Address;
		if (caller.IsIPv4MappedToIPv6) caller = caller.MapToIPv4();
		Console.Error.WriteLine(request.HttpMethod + " " + path + " from " + caller);

		if (path == "/ip/get.php") Reply(context, 200, caller.ToString());
		else if (path == "/Version.php") Reply(context, 200, "'" + version + "|" + link + "'");
		else if (path == "/list" && request.HttpMethod == "GET") Reply(context, 200, List());
		else if (path == "/register" && request.HttpMethod == "POST") Register(context, Form(request), caller.ToString());
		else if (path == "/unregister" && request.HttpMethod == "POST") Unregister(context, Form(request));
		else Reply(context, 404, "Not found");
	}

	/// <summary>A new entry, or the entry of a known serverId refreshed; answers the id.</summary>
	static void Register(HttpListenerContext context, NameValueCollection form, string ip)
	{
		Entry entry = new Entry { ip = ip, gameName = form["gameName"] ?? "" };
		if (!int.TryParse(form["port"], out entry.port) || !int.TryParse(form["connectedPlayers"], out entry.connectedPlayers) || !int.TryParse(form["playerLimit"], out entry.playerLimit))
		{
			Reply(context, 400, "port, connectedPlayers and playerLimit must be numbers");
			return;
		}
		lock (servers)
		{
			int id;
			entry.id = int.TryParse(form["serverId"], out id) && servers.ContainsKey(id) ? id : nextId++;
			servers[entry.id] = entry;
		}
		Reply(context, 200, entry.id.ToString());
	}

	static void Unregister(HttpListenerContext context, NameValueCollection form)
	{
		int id;
		if (!int.TryParse(form["serverId"], out id))
		{
			Reply(context, 400, "serverId must be a number");
			return;
		}
		lock (servers) servers.Remove(id);
		Reply(context, 200, "OK");
	}

	/// <summary>One server a line: serverId|ip|port|connectedPlayers|playerLimit|gameName.</summary>
	static string List()
	{
		lock (servers)
			return string.Join("\n", servers.Values.OrderBy(s => s.id).Select(s => s.id + "|" + s.ip + "|" + s.port + "|" + s.connectedPlayers + "|" + s.playerLimit + "|" + s.gameName));
	}

	static NameValueCollection Form(HttpListenerRequest request)
	{
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			return HttpUtility.ParseQueryString(reader.ReadToEnd());
	}

	static void Reply(HttpListenerContext context, int status, string body)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		context.Response.StatusCode = status;
		context.Response.ContentType = "text/plain; charset=utf-8";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
	}
}
