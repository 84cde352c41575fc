using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

public class PathfindingEngine {
	public static readonly double PATHFINDING_STEP = 0.5;

	/// <summary>
	/// Runtime cache. Store caculated routes
	/// </summary>
	static readonly List<RouteCache> completeRoutesCache = new List<RouteCache> ();
	/// <summary>
	/// Job used to calculate the routes. Can be use when the map is huge.
	/// </summary>
	public static ThreadedJob<bool> job;
	/// <summary>
	/// Counts the cleanings, so a job started before one adds no routes of the old map.
	/// </summary>
	static int cleanCount;

	/// <summary>
	/// Gets the routes from map.
	/// </summary>
	/// <returns>The routes from map.</returns>
	/// <param name="map">Map.</param>
	/// <param name="characterSize">Character size.</param>
	public static IRoutes2DMap GetRoutesFromMap(IPathfindingMap map, Vector2 characterSize) {
		lock (completeRoutesCache)
		for (int i = 0; i < completeRoutesCache.Count; i++) {
			RouteCache rc = completeRoutesCache [i];
			if(rc.map.Equals(map) &&
				Mathf.Abs(rc.characterSize.x - characterSize.x) < 0.01F &&
				Mathf.Abs(rc.characterSize.y - characterSize.y) < 0.01F) {
				return rc.routes;
			}
		}
		if (job != null) {
			return null;
		}
		int cleans = cleanCount;
		job = new ThreadedJob<bool> (() => {
			UnityEngine.Debug.Log ("Building routes for ["+ characterSize.x + ";" + characterSize.y + "] ...");
			Stopwatch sw = new Stopwatch();
			sw.Start();
			IRoutes2DMap routes = new SimpleRoutesMap((int) Mathf.Max(map.GetMapWidth(), map.GetMapHeight()));
			BuildRoutesMap(map, routes, characterSize);
			// The cache entry is added before job is cleared, so a caller that finds job empty can
			// find the routes.
			lock (completeRoutesCache) if (cleans == cleanCount)
				completeRoutesCache.Add(new RouteCache { routes = routes, map = map, characterSize = characterSize });
			sw.Stop();
			UnityEngine.Debug.Log("Routes done in "+ sw.ElapsedMilliseconds +"ms !");
			job = null;
			return true;
		});
		job.Start ();
		return null;
	}

	/// <summary>
	/// Builds the routes map.
	/// </summary>
	/// <param name="map">Map.</param>
	/// <param name="routes">Routes.</param>
	/// <param name="characterSize">Character size.</param>
	static void BuildRoutesMap (IPathfindingMap map, IRoutes2DMap routes, Vector2 characterSize) {
		double x = 0;
		double y = 0;
		double step = PathfindingEngine.PATHFINDING_STEP;
		while (x <= map.GetMapWidth () && y <= map.GetMapHeight ()) {
			if (map.IsAccessible(x, y, step, DirectionState.NONE,characterSize)) {
				Vector2 currentVector = new Vector2((float) x, (float)y); 
				if (map.IsAccessible(x, y, step, DirectionState.RIGHT,characterSize)) {
					routes.AddDirectRoute(currentVector, new Vector2((float) (x + step), (float)y), PathfindingEngine.PATHFINDING_STEP);
				}
				if (map.IsAccessible(x, y, step, DirectionState.LEFT,characterSize)) {
					routes.AddDirectRoute(currentVector, new Vector2((float) (x - step), (float)y), PathfindingEngine.PATHFINDING_STEP); 
				}
				if (map.IsAccessible(x, y, step, DirectionState.DOWN,characterSize)) {
					routes.AddDirectRoute(currentVector, new Vector2((float) x, (float)(y - step)), PathfindingEngine.PATHFINDING_STEP); 
				}
				if (map.IsAccessible(x, y, step, DirectionState.UP,characterSize)) {
					routes.AddDirectRoute(currentVector, new Vector2((float) x, (float)(y + step)), PathfindingEngine.PATHFINDING_STEP); 
				}
			}
			x += step;
			if (x > map.GetMapWidth ()) {
				x = 0;
				y += step;
			}
		}
	}

	/// <summary>
	/// Clean the current cache. Need to be use when the map is modified like new object, opening door, ...
	/// </summary>
	public static void CleanCachedRoutes() {
		lock (completeRoutesCache) {
			completeRoutesCache.Clear ();
			cleanCount++;
		}
	}

	/// <summary>
	/// Route cache.
	/// </summary>
	internal struct RouteCache {
		public IRoutes2DMap routes;
		public IPathfindingMap map;
		public Vector2 characterSize;
	}
}
