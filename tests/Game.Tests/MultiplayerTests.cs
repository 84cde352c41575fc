/*
 * Some tests drive the multiplayer menu on their own. Others first launch a separate web-service
 * process on a free loopback port, route the game's host names to it, and then register games,
 * read its list and watch its log. Start finds the solution root, launches the service with dotnet
 * run, waits for its "Listening" line, sets UNITY_HOSTS and only then boots the player. Dispose
 * clears that variable and kills the process. Web answers arrive in real time, so Until runs
 * frames against a wall clock rather than engine time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The multiplayer menu against the web-services stand-in (stubs/WebServices), started on a free loopback port.</summary>
public class MultiplayerTests : IDisposable
{
	/// <summary>
	/// The web-service process; it is null before Start and after Dispose.
	/// </summary>
	Process services;
	/// <summary>
	/// The service's error output, appended under a lock from the reading thread; the version test
	/// waits for a request to show up in it.
	/// </summary>
	StringBuilder log;
	/// <summary>
	/// Host and port of the service, used in UNITY_HOSTS and for direct HTTP calls.
	/// </summary>
	string address;

	/// <summary>Starts the web services answering that version, points the game's host names at them, and boots to the menu.</summary>
	void Start(string version)
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
		// Binding to port 0 lets the operating system pick a free port; the listener is stopped at
		// once so the service can bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// DOTNET_HOST_PATH, when it is set, names the dotnet executable; otherwise "dotnet" is
		// looked up on the path.
		ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		// ArgumentList passes each argument unsplit. After "--" the service gets the port, the
		// version it answers with, and the link it reports.
		foreach (string arg in new[] { "run", "--project", Path.Combine(root, "stubs", "WebServices"), "--", port.ToString(), version, "http://versions.example/get" }) info.ArgumentList.Add(arg);
		services = Process.Start(info);
		log = new StringBuilder();
		services.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
		// Error output is read asynchronously so its pipe keeps draining while standard output is
		// read line by line below.
		services.BeginErrorReadLine();
		string line;
		// Blocks until the service prints a line starting with "Listening"; a null line means the
		// process ended first, and the assert then fails.
		while ((line = services.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening")) { }
		Assert.NotNull(line);
		address = "127.0.0.1:" + port;
		// Routes the three host names the game uses to the service; this must be set before
		// Play.Start boots the player.
		Environment.SetEnvironmentVariable("UNITY_HOSTS", "ip.example=" + address + ",versions.example=" + address + ",masterserver.example=" + address);
		Play.Start();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
		// Kill(true) ends the whole process tree, including the service that dotnet run started.
		// The version test also calls this mid-test to swap services.
		if (services != null) { services.Kill(true); services.WaitForExit(); services = null; }
	}

	/// <summary>Runs frames until the condition holds (web answers come in real time), a few seconds at most.</summary>
	static void Until(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Gives up after 10 s without failing, so callers assert afterwards; Sleep(1) leaves time
		// for HTTP answers to arrive between frames.
		while (!condition() && watch.Elapsed.TotalSeconds < 10) { Engine.Frame(); Thread.Sleep(1); }
	}

	static string Get(string url) { using (HttpClient http = new HttpClient()) return http.GetStringAsync(url).Result; }

	/// <summary>Another game hosting: its registration at the master server.</summary>
	void Register(string name, int players)
	{
		using (HttpClient http = new HttpClient())
		{
			// The port and player limit are fixed here, so the menu shows each registered game's
			// players out of 4.
			FormUrlEncodedContent form = new FormUrlEncodedContent(new[] { KeyValuePair.Create("gameName", name), KeyValuePair.Create("port", "7777"), KeyValuePair.Create("connectedPlayers", players.ToString()), KeyValuePair.Create("playerLimit", "4") });
			http.PostAsync("http://" + address + "/register", form).Result.EnsureSuccessStatusCode();
		}
	}

	/// <summary>
	/// Sorted by name so the order does not depend on the order FindObjectsOfType returns.
	/// </summary>
	static string[] Rows() { return UnityEngine.Object.FindObjectsOfType<ServerDataButton>().Select(r => r.serverName).OrderBy(n => n).ToArray(); }

	[Fact]
	public void MenuShowsTheSavedNameAndTotalsAndAnEmptyNameDisablesHostJoinAndList()
	{
		Play.Start();
		Play.Do("type PlayerNameInput Ana", "click PlayButton");
		// Passing true records a victory along with the score; after a restart with the same
		// preferences, the menu must show both totals.
		GameData.SINGLETON.UpdateScore(1234567, true);
		Play.Start(keepPrefs: true);
		string menu = Play.Do("click PlayButton", "wait 0.1", "show");
		Assert.Contains("PlayerNameText: Ana", menu);
		Assert.Contains("EXP: <color=#E6E6E6FF>1 234 567</color>", menu);
		Assert.Contains("WIN: <color=#A6E6A6FF>1</color>", menu);
		Assert.Contains("button HostButton", menu);
		Assert.Contains("button JoinButton", menu);
		Assert.True(GameObject.Find("ServerList").activeInHierarchy);

		// Emptying the name hides host and join and removes the server list; typing any name
		// brings them back.
		string empty = Play.Do("type PlayerNameInput", "wait 0.1", "show");
		Assert.DoesNotContain("button HostButton", empty);
		Assert.DoesNotContain("button JoinButton", empty);
		Assert.Null(GameObject.Find("ServerList"));
		Assert.Contains("button HostButton", Play.Do("type PlayerNameInput Bo", "wait 0.1", "show"));
	}

	[Fact]
	public void HostRegistersAtTheMasterAndTheLobbyShowsTheAddressButNotWhenPrivate()
	{
		Start("Alpha 2");
		// A fresh player has not looked its address up yet (the cache is static, other tests ran in this process).
		typeof(GameData).GetField("_externalIP", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 0.1", "type ServerNameInput Ana's arena", "click HostButton", "wait 1");
		// Polls the printed UI, since the master server's answer arrives in real time.
		Until(() => Play.Show().Contains("Connected to Master."));
		Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
		Assert.True(UnityEngine.Networking.NetworkServer.active);
		Assert.Contains("IP: 127.0.0.1 | Port: 7777", Play.Show());
		// The list line holds an id, address, port, players, limit and server name, separated by
		// bars.
		Assert.Matches(@"^\d+\|127\.0\.0\.1\|7777\|1\|4\|Ana's arena$", Get("http://" + address + "/list"));

		Play.Do("click LeaveLobby", "wait 0.5");
		// Leaving the lobby unregisters the game over HTTP, so this polls until the list is empty.
		Until(() => Get("http://" + address + "/list") == "");
		Assert.Equal("", Get("http://" + address + "/list"));
		// With the private toggle set, hosting still starts a server. The sleep and the extra wait
		// give any registration time to reach the service before the empty list is checked.
		Play.Do("set PrivateToggle 1", "click HostButton", "wait 2");
		Thread.Sleep(500);
		Play.Do("wait 1");
		Assert.True(UnityEngine.Networking.NetworkServer.active);
		Assert.Equal("", Get("http://" + address + "/list"));
	}

	[Fact]
	public void JoinByAddressEndsInTheLobbyPopupWhoseButtonGoesBack()
	{
		Play.Start();
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 0.1", "click JoinButton", "wait 0.5");
		Assert.Equal("MultiplayerInterface", SceneManager.GetActiveScene().name);

		// After 10 s of waiting on the typed address, the lobby is expected to show the client
		// timeout.
		Play.Do("type AddressInput 10.0.0.9", "click JoinButton", "wait 0.5");
		Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
		LobbyConnectionInterface lobby = GameObject.Find("LobbyConnectionInterface").GetComponent<LobbyConnectionInterface>();
		Assert.Equal(LobbyConnectionMode.CLIENT, lobby.connectionMode);
		Assert.Equal("10.0.0.9", UnityEngine.Networking.NetworkManager.singleton.networkAddress);
		Assert.Contains("CLIENT CONNECTION TIMEOUT", Play.Do("wait 10", "show"));

		Play.Do("click ErrorBackButton", "wait 0.5");
		Assert.Equal("MultiplayerInterface", SceneManager.GetActiveScene().name);
		Assert.Contains("button JoinButton", Play.Show());
	}

	[Fact]
	public void ServerListShowsTheRegisteredHostsAndHidesTheOneThatTimedOut()
	{
		Start("Alpha 2");
		Register("Alpha", 1);
		Register("Beta", 3);
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 30");
		// Clicking refresh hides its button; the 30 s wait below brings it back.
		Assert.DoesNotContain("button RefreshButton", Play.Do("click RefreshButton", "show"));
		Until(() => Rows().Length == 2);
		Assert.Equal(new[] { "Alpha", "Beta" }, Rows());
		// Sorting the rows leaves the list itself after the refresh button.
		Assert.Equal(1, GameObject.Find("ServerListList").transform.GetSiblingIndex());
		string list = Play.Show();
		Assert.Contains("Players: 3/4", list);
		Assert.Matches(@"Ping: \d+ ms", list);
		Assert.Contains("button RefreshButton", Play.Do("wait 30", "show"));

		// Ids are mapped to names before joining, so the expected list after the timeout can be
		// built by leaving out the joined id.
		Dictionary<int, string> names = UnityEngine.Object.FindObjectsOfType<ServerDataButton>().ToDictionary(r => r.serverId, r => r.serverName);
		Play.Do("click ServerDataButton(Clone)", "wait 0.5");
		Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
		int joined = GameObject.FindGameObjectWithTag("PHPMasterServer").GetComponent<PHPMasterServerConnect>().LastConnectedServerId;
		Assert.Contains(joined, names.Keys);

		// After the join times out and the player goes back, a refresh is expected to list every
		// registered host except the joined one.
		Play.Do("wait 10", "click ErrorBackButton", "wait 10.5", "click RefreshButton");
		Until(() => Rows().Length > 0);
		Play.Do("wait 1");
		Assert.Equal(names.Where(n => n.Key != joined).Select(n => n.Value), Rows());
	}

	[Fact]
	public void AnotherVersionAtTheVersionServiceShowsTheLinkAndTheSameShowsNothing()
	{
		// The service answers with a different version, so the menu is expected to open a popup
		// showing the link.
		Start("Beta 9");
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 0.1");
		Until(() => GameObject.Find("VersionPopup") != null);
		Assert.Contains("http://versions.example/get", Play.Show());

		// Stops the first service so Start can launch one answering with the other version, on a
		// new port.
		Dispose();
		Start("Alpha 2");
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 0.1");
		// The log shows the version request arrived; the sleep and extra frames let its answer be
		// handled before the test checks that no popup opened.
		Until(() => log.ToString().Contains("Version.php"));
		Thread.Sleep(500);
		Play.Do("wait 1");
		Assert.Null(GameObject.Find("VersionPopup"));
	}
}
