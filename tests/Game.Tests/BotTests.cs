using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>Bots: a match of bots from the lobby, and the path rules they walk by.</summary>
public class BotTests
{
	/// <summary>Hosts "Ana" with an easy, a medium and a hard bot on slots 1 to 3 and plays a 60 s match to its end, the
	/// host standing still: the bots walk their paths, fight each other and the host, score and take skills.</summary>
	[Fact]
	public void BotsOnTheOtherSlotsFightThroughAMatchStartedFromTheLobby()
	{
		// A fresh player has built no path yet: the paths' shared throttle (a static) starts at 0.
		typeof(Pathfinding2D).GetField("LAST_STATIC_BUILD", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
		UnityEngine.Random.InitState(4);
		Play.Start();
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 1", "click HostButton", "wait 3", "click Slot1BotPrev", "click Slot3BotNext",
			"click ConfigButton", "set DurationSlider 6", "click ConfigClose", "click Ready", "wait 6");
		PlayerData[] bots = GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerData>()).Where(p => !p.IsPlayer).OrderBy(p => p.playerId).ToArray();
		Assert.Equal(new[] { 1, 2, 3 }, bots.Select(b => b.GetComponent<AIRule>().LevelDifficulty));

		HashSet<PlayerData> walked = new HashSet<PlayerData>(), arrived = new HashSet<PlayerData>();
		Dictionary<PlayerData, bool> alive = bots.ToDictionary(b => b, b => false);
		int deaths = 0;
		PlayerData host = PlayerData.LOCAL_PLAYERDATA;
		float hostHealth = 100;
		for (int i = 0; i < 800 && GameState.INSTANCE.State != GameStateEnum.FINISH; i++)
		{
			Play.Do("wait 0.1");
			if (host.CurrentGladiator != null) hostHealth = Mathf.Min(hostHealth, host.CurrentGladiator.GetComponent<Health>().current);
			foreach (PlayerData bot in bots)
			{
				PathfindingState state = bot.GetComponent<Pathfinding2D>().State;
				if (state == PathfindingState.MOVING) walked.Add(bot);
				if (state == PathfindingState.ON_END) arrived.Add(bot);
				if (alive[bot] && bot.CurrentGladiator == null) deaths++;
				alive[bot] = bot.CurrentGladiator != null;
			}
		}
		Assert.Equal(GameStateEnum.FINISH, GameState.INSTANCE.State);
		Assert.Equal(3, walked.Count);
		Assert.NotEmpty(arrived);
		// Only the bots shoot: they kill each other (100 points a kill) and hurt the host.
		Assert.True(deaths >= 2);
		Assert.True(bots.Sum(b => b.score) >= 200);
		Assert.True(hostHealth < 100);
		Assert.Contains(bots, b => b.ChosenSkillsList.Any(branch => branch.Count > 0));
	}

	/// <summary>A map of 1-unit tiles ('#' a wall, the first row on top): a point of the 0.5 path grid is free when no
	/// wall tile or map edge touches it.</summary>
	class TileGrid : IPathfindingMap
	{
		readonly string[] rows;
		public TileGrid(params string[] rows) { this.rows = rows; }
		public int GetMapWidth() { return rows[0].Length; }
		public int GetMapHeight() { return rows.Length; }
		bool Wall(int x, int y) { return x < 0 || y < 0 || x >= GetMapWidth() || y >= GetMapHeight() || rows[rows.Length - 1 - y][x] == '#'; }
		public bool IsAccessible(double mapX, double mapY, double step, DirectionState direction, Vector2 characterSize)
		{
			if (direction == DirectionState.RIGHT) mapX += step;
			if (direction == DirectionState.LEFT) mapX -= step;
			if (direction == DirectionState.UP) mapY += step;
			if (direction == DirectionState.DOWN) mapY -= step;
			int x0 = (int)Math.Floor(mapX), y0 = (int)Math.Floor(mapY), x1 = (int)Math.Ceiling(mapX), y1 = (int)Math.Ceiling(mapY);
			return !Wall(x0, y0) && !Wall(x0, y1) && !Wall(x1, y0) && !Wall(x1, y1);
		}
		public Vector2 GetMapPositionFromGameObject(GameObject gameObject, bool nearAccessibleWay) { return gameObject.transform.position; }
	}

	// A cup open towards the left, and a closed room on the right.
	static readonly TileGrid Cup = new TileGrid(
		"###############",
		"#.........#####",
		"#....###..#...#",
		"#......#..#...#",
		"#......#..#...#",
		"#......#..#...#",
		"#....###..#####",
		"#.............#",
		"###############");

	/// <summary>A walker standing at from, on the grid's routes once they are built (on their own thread).</summary>
	static Pathfinding2D Walker(TileGrid map, Vector2 from)
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		GameObject walker = new GameObject("Walker");
		walker.transform.position = from;
		Pathfinding2D pathfinding = walker.AddComponent<Pathfinding2D>();
		pathfinding.Map = map;
		pathfinding.oneBuildPerFrame = false;
		Engine.Frame();
		for (int i = 0; i < 500 && PathfindingEngine.GetRoutesFromMap(map, new Vector2(0.5f, 0.5f)) == null; i++) Thread.Sleep(10);
		return pathfinding;
	}

	[Fact]
	public void APathGoesTheShortestWayAroundAnObstacle()
	{
		Pathfinding2D pathfinding = Walker(Cup, new Vector2(2, 4));
		Assert.Equal(Pathfinding_BuiltPath_Return.OK, pathfinding.BuildPathTo(new Vector2(8.6f, 4.4f)));
		List<Vector2> path = pathfinding.CurrentPath;
		Assert.Equal(new Vector2(9, 4), path.Last());
		// Round the cup by y = 1 (or 7): 7 across, 3 down and 3 up, in half steps, each next to the one before.
		Assert.Equal(26, path.Count);
		Vector2 previous = new Vector2(2, 4);
		foreach (Vector2 p in path)
		{
			Assert.Equal(0.5f, Vector2.Distance(previous, p), 3);
			Assert.True(Cup.IsAccessible(p.x, p.y, 0.5, DirectionState.NONE, Vector2.zero));
			previous = p;
		}
	}

	[Fact]
	public void NoPathLeadsIntoAClosedRoom()
	{
		Pathfinding2D pathfinding = Walker(Cup, new Vector2(2, 4));
		Assert.Equal(Pathfinding_BuiltPath_Return.NO_PATH, pathfinding.BuildPathTo(new Vector2(12, 4)));
		Assert.Equal(PathfindingState.NO_PATH, pathfinding.State);
		Assert.Null(pathfinding.CurrentMapObjectif);
	}

	/// <summary>A walker whose routes are not built yet finds no path and keeps no goal; routes built before the map
	/// changed are not served after.</summary>
	[Fact]
	public void APathIsRebuiltOnlyFromRoutesOfTheMapAsItIs()
	{
		Pathfinding2D pathfinding = Walker(Cup, new Vector2(2, 4));
		PathfindingEngine.CleanCachedRoutes();
		Assert.Equal(Pathfinding_BuiltPath_Return.NO_PATH, pathfinding.BuildPathTo(new Vector2(8.6f, 4.4f)));
		Assert.Null(pathfinding.CurrentMapObjectif);
		Assert.False(pathfinding.RebuildPath());

		// The map changes again while its routes are being built.
		PathfindingEngine.CleanCachedRoutes();
		for (int i = 0; i < 500 && PathfindingEngine.job != null; i++) Thread.Sleep(10);
		Assert.Null(PathfindingEngine.GetRoutesFromMap(Cup, new Vector2(0.5f, 0.5f)));
	}

	class Cell : IIndexedObject, IComparer<Cell>
	{
		public int Index { get; set; }
		public int F;
		public int Compare(Cell a, Cell b) { return a.F.CompareTo(b.F); }
	}

	/// <summary>The search's open set gives the smallest first after an entry's cost changed; route keys of distinct
	/// positions stay distinct.</summary>
	[Fact]
	public void TheSearchStructuresKeepOrderAndPositionsApart()
	{
		Cell[] cells = new[] { 1, 5, 2, 6, 7, 3, 4 }.Select(f => new Cell { F = f }).ToArray();
		PriorityQueue<Cell> open = new PriorityQueue<Cell>(cells[0], 10);
		foreach (Cell cell in cells) open.Push(cell);
		cells[0].F = 10;
		open.Update(cells[0]);
		Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 10 }, cells.Select(c => open.Pop().F));

		SimpleRoutesMap routes = new SimpleRoutesMap(10);
		routes.AddDirectRoute(new Vector2(0, 5), new Vector2(0, 5.5f), 0.5);
		Assert.Null(routes.GetDestinations(new Vector2(0.05f, 0)));
	}
}
