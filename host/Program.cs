// The start: plays the game as the Unity player would. It registers the scenes and prefabs, loads "Boot", runs
// frames, and reads typed commands from standard input (the user's hands and eyes).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Player.Boot();
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();
		Commands commands = new Commands(Console.Out);
		while (!Application.quitRequested)
		{
			string line;
			if (lines.TryTake(out line, Console.IsInputRedirected ? -1 : (int)(Engine.FrameStep * 1000)))
			{
				if (!commands.Execute(line)) break;
			}
			else if (lines.IsCompleted) break;
			Engine.Frame();
		}
		return 0;
	}
}
