using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/**
 * Pathfinding2D system
 * As a Monobehaviour class, you can directly put it on a GameObject
 */
public class Pathfinding2D : MonoBehaviour
{
    #region ATTRIBUTES
    #region OPTIMIZATION
    private GameTimer buildFrequenceTimer;
    #endregion

    #region FLUID MOVEMENT
    /// <summary>
    /// Tile the entity is heading to now; with fluid movement it may be a tile further along the
    /// path than the first one.
    /// </summary>
    private Vector2? nextPathPosition;
    /** Used for fluid movement */
    private Vector2? currentEntityPosition;
    [Header("Fluid movement")]
    public bool fluidMovement = false;
    public float buildFrequenceMax = 0.1f;
    // Will try to pass next tile if there is no wall in footprint entity size range
    // Expecting power of two
    public float fluidMovementRange = 10f;
    public LayerMask fluidMovementPassLayersMask;
    public LayerMask fluidMovementCollisionLayersMask;
    // Cases/PXL that the entity has pass without realy rebuilding path...
    private int fluidMovementPathDecal = 0;
    // Set in seconds, timer to quicken fluid movement updates not to have a hard process
    public float fluidMovementFrequence = 0.25f;
    private GameTimer fluidMovementTimer;
    /// <summary>
    /// Unskipped next tile, restored before each fluid test so a blocked shortcut falls back to the
    /// plain route.
    /// </summary>
    private Vector2? originalNextPathPosition;
    #endregion

    #region MAP STRUCTURE
    // Internal calling variable to tell the system to build for player only or computer. Use it with FluidMovement
    public bool onlyOneSize = false;
    #endregion

    #region OPTIMIZATION
    [Header("Optimize PathBuild")]
    public bool oneBuildPerFrame = true;
    /// <summary>
    /// One search engine per collision size, because the routes that fit depend on the body's
    /// footprint.
    /// </summary>
    private Dictionary<Vector2, AStar2DEngine> pfSearchers = new Dictionary<Vector2, AStar2DEngine>();
    /// <summary>
    /// Shared by every instance so that, with oneBuildPerFrame, at most one build happens in any
    /// 0.03 second window across all entities.
    /// </summary>
    private static float LAST_STATIC_BUILD = 0;
    #endregion

    #region TEST
    [Header("TEST")]
    public Vector2 testNextPathPositionData;
    public Vector2 testOriginalPathPositionData;
    public Vector2 testCurrentEntityPositionData;
    public bool testPrintRoutes = false;
    public bool testResetRoutes = false;
    #endregion TEST
    #endregion

    #region PROPERTIES
    public IPathfindingMap Map { get; set; }
    public GameObject Author { get; set; }
    public Collider2D SpecifiedCollider { get; set; }
    public PathfindingState State { get; set; }
    /** Proposed path to the specified Tile */
    public List<Vector2> CurrentPath { get; set; }
    public Vector2? CurrentMapObjectif { get; set; }
    private IRoutes2DMap mainRoute;
    #endregion

    #region MONOBEHAVIOURS
    private void Start()
    {
        this.State = PathfindingState.NO_PATH;
        this.CurrentPath = null;
        this.CurrentMapObjectif = null;
        this.nextPathPosition = null;
        this.originalNextPathPosition = null;

        this.Author = this.gameObject;

        this.buildFrequenceTimer = new GameTimer(buildFrequenceMax, true);
        // Starts finished so the first build request is not delayed.
        this.buildFrequenceTimer.SetDone();
        if (fluidMovement)
        {
            fluidMovementTimer = new GameTimer(fluidMovementFrequence, true);
        }

        // Assumption: we only have one real map for now, so we can only use one MapLoader
        // In fact, MapLoader only have the current map the player is on
        // Can manage multiple MapLoaders to manage multiple maps
        MapLoader[] maps = MapLoader.FindObjectsOfType<MapLoader>();
        // Only the first MapLoader is used; with none, Map stays null and later builds will fail.
        if (maps.Length == 0)
        {
            Debug.LogError("No MapLoader found!");
        }
        if (maps.Length > 0)
        {
            Map = maps[0].TiledMap;
        }
        if (maps.Length > 1)
        {
            Debug.LogError("Too much MapLoader found!");
        }
    }

    private void Update()
    {
        if (testPrintRoutes)
        {
            testPrintRoutes = false;
            Debug.Log("TEST - Printing routes...");
            Vector2 collisionSize = Vector2.zero;
            if (SpecifiedCollider == null)
            {
                collisionSize = Tools.GetCollisionSize(this.Author);
            }
            else
            {
                collisionSize = SpecifiedCollider.bounds.size;
            }
            this.PrintMapRoutesTest(collisionSize);
            Debug.Log("TEST - Routes printed!");
        }

        if (testResetRoutes)
        {
            testResetRoutes = false;
            Debug.Log("TEST - Reset routes...");
            this.RebuildPath();
        }
        testNextPathPositionData = this.nextPathPosition == null ? Vector2.zero : this.nextPathPosition.Value;
        testOriginalPathPositionData = this.originalNextPathPosition == null ? Vector2.zero : this.originalNextPathPosition.Value;
        testCurrentEntityPositionData = this.currentEntityPosition == null ? Vector2.zero : this.currentEntityPosition.Value;
    }
    #endregion

    #region PUBLIC
    public Pathfinding_BuiltPath_Return BuildPathTo(GameObject target)
    {
        Vector2 positionMapObjectif = this.Map.GetMapPositionFromGameObject(target, true);
        return BuildPathTo(positionMapObjectif);
    }

    public Pathfinding_BuiltPath_Return BuildPathTo(Vector2 positionMapObjectif)
    {
        // Global throttle across all instances; callers get CANT_BUILD_ON_THIS_FRAME and must
        // retry.
        if (oneBuildPerFrame && LAST_STATIC_BUILD + 0.03f > Time.time)
        {
            return Pathfinding_BuiltPath_Return.CANT_BUILD_ON_THIS_FRAME;
        }
        if (!this.buildFrequenceTimer.IsDone())
        {
            return Pathfinding_BuiltPath_Return.CANT_BUILD_ON_THIS_FRAME;
        }
        // Per-instance throttle: a further build is refused until buildFrequenceMax seconds pass.
        this.buildFrequenceTimer.Reset();

        this.nextPathPosition = null;
        this.originalNextPathPosition = null;
        // The goal is rounded to whole units, e.g. (3.6, 2.4) becomes (4, 2).
        this.CurrentMapObjectif = new Vector2(Mathf.Round(positionMapObjectif.x), Mathf.Round(positionMapObjectif.y));
        Vector2 mapAuthorPosition = Map.GetMapPositionFromGameObject(this.Author, true);
        Vector2 collisionSize = Vector2.zero;
        if (this.SpecifiedCollider == null)
        {
            collisionSize = Tools.GetCollisionSize(this.Author);
        }
        else
        {
            collisionSize = SpecifiedCollider.bounds.size;
        }
        AStar2DEngine engine = GetPathfindingSearcher(collisionSize);
        if (engine == null)
        {
            this.CurrentPath = new List<Vector2>();
            this.State = PathfindingState.NO_PATH;
            this.CurrentMapObjectif = null;
            return Pathfinding_BuiltPath_Return.NO_PATH;
        }
        // A null result is turned into an empty list so the checks below never see null.
        LinkedList<Vector2> res = engine.Search(mapAuthorPosition, this.CurrentMapObjectif.Value);
        if (null != res)
        {
            this.CurrentPath = new List<Vector2>(res);
        }
        else
        {
            this.CurrentPath = new List<Vector2>();
        }
        // Stamped even when no path was found, so failed searches also hold off other builds.
        LAST_STATIC_BUILD = Time.time;

        // A path of one entry counts as no path; that entry is just the start tile.
        if (null != this.CurrentPath && this.CurrentPath.Count > 1)
        {
            // Assumption ON START the path will start at first mapTile... 
            // Be careful, first Tile can be desynch within moment he recevied the proposed path
            // Because if you are moving you can be in an other Tile when he is proceeding the order
            if (this.CurrentPath[0].Equals(mapAuthorPosition))
            {
                // Only dropped if still equal to where the author stands, since the author may
                // have moved during the build.
                this.CurrentPath.RemoveAt(0);
            }

            this.State = PathfindingState.ON_START;
        }
        else
        {
            this.State = PathfindingState.NO_PATH;
            this.CurrentMapObjectif = null;
            return Pathfinding_BuiltPath_Return.NO_PATH;
        }
        // Fluid movement timer set for now
        if (this.fluidMovement)
        {
            // Makes the first UpdateFluidMovement after a build test shortcuts at once instead of
            // waiting a period.
            this.fluidMovementTimer.SetDone();
        }

        return Pathfinding_BuiltPath_Return.OK;
    }

    /**
     * Rebuild the path to the current map objectif if there is one
     */
    public bool RebuildPath()
    {
        if (this.CurrentMapObjectif != null)
        {
            List<Vector2> oldPath = new List<Vector2>();
            oldPath.AddRange(this.CurrentPath);
            this.BuildPathTo(this.CurrentMapObjectif.Value);
            // Compared entry by entry: false when the build was refused or gave the same path.
            return !oldPath.SequenceEqual(this.CurrentPath);
        }

        return false;
    }

    public void AddPath(Vector2 nextPosition)
    {
        if(CurrentPath == null)
        {
            CurrentPath = new List<Vector2>();
        }
        CurrentPath.Add(nextPosition);
        // Appending revives a finished or empty path but does not interrupt one in progress.
        if(State == PathfindingState.NO_PATH || State == PathfindingState.ON_END)
        {
            State = PathfindingState.ON_START;
        }
    }

    private void UpdatePath()
    {
        if (this.Author == null)
        {
            this.End();
            return;
        }
        if (this.nextPathPosition == null)
        {
            if (this.CurrentPath == null || this.CurrentPath.Count <= 0)
            {
                this.End();
                return;
            }
        }
        // Takes the next waypoint off the front of the path, keeping a copy so fluid movement can
        // revert to it.
        if (this.nextPathPosition == null)
        {
            // No problem with this.nextPathPosition datas
            // Build path wo found next path position and update state variable
            this.nextPathPosition = this.CurrentPath[0];
            this.originalNextPathPosition = this.CurrentPath[0];
            this.CurrentPath.RemoveAt(0);
        }

        // Runs before the state is set to MOVING, and only acts while the path counts as active.
        this.UpdateFluidMovement();
        this.State = PathfindingState.MOVING;
    }

    /**
     * movementFunction has 3 args
     * first arg is the entity to move
     * second arg is the entity position
     * third arg is the next map position
     */
    public void FollowPath(Action<GameObject, Vector2, Vector2> movementFunction)
    {
        if (this.Author == null)
        {
            this.End();
            return;
        }
        // Nothing queued: returns without changing state, so ON_END or NO_PATH stays as it was.
        if (this.nextPathPosition == null && (this.CurrentPath == null || this.CurrentPath.Count <= 0))
        {
            return;
        }
        // This methode can be called between path recalculation between two Update()
        UpdatePath();

        if (this.SpecifiedCollider == null)
        {
            this.currentEntityPosition = this.Author.transform.position.ToVector2();
        }
        else
        {
            // With a specified collider the collider centre, not the transform, is compared to
            // waypoints.
            this.currentEntityPosition = SpecifiedCollider.bounds.center;
        }
        // Within 0.1 units of the waypoint counts as arrived.
        if (Vector2.Distance(this.currentEntityPosition.Value, this.nextPathPosition.Value) < 0.1f)
        {
            if (fluidMovement)
            {
                // Removes the entries skipped by the last fluid jump, which are still at the front
                // of the path.
                for (int i = 0; i < fluidMovementPathDecal && CurrentPath.Count > 0; i++)
                {
                    CurrentPath.RemoveAt(0);
                }
                fluidMovementPathDecal = 0;
            }
            // OK, we are at next position, so set it null. Actual position is [0] path position
            this.nextPathPosition = null;
            this.originalNextPathPosition = null;
            // If there are other position in path, relauch the next path position locator function
            if (this.CurrentPath.Count > 0)
            {
                // Picks the next waypoint at once so movement continues on this call without a
                // stall.
                this.UpdatePath();
            }
            else
            {
                // Reset main map objectif. We are now arrived
                this.CurrentMapObjectif = null;
                this.State = PathfindingState.ON_END;
                return;
            }
        }

        if (this.nextPathPosition != null)
        {
            movementFunction(this.Author, this.currentEntityPosition.Value, this.nextPathPosition.Value);
        }
    }

    public bool IsPathActive()
    {
        // Both ON_START and MOVING count as active.
        return this.State != PathfindingState.ON_END && this.State != PathfindingState.NO_PATH;
    }

    /// <summary>
    /// Differs from End only in the final state: NO_PATH rather than ON_END.
    /// </summary>
    public void Clear()
    {
        this.CurrentPath = null;
        this.nextPathPosition = null;
        this.originalNextPathPosition = null;
        this.CurrentMapObjectif = null;
        this.State = PathfindingState.NO_PATH;
    }

    public void End()
    {
        this.CurrentPath = null;
        this.nextPathPosition = null;
        this.originalNextPathPosition = null;
        this.CurrentMapObjectif = null;
        this.State = PathfindingState.ON_END;
    }

    private void UpdateFluidMovement()
    {
        if (this.fluidMovement && this.IsPathActive() && this.fluidMovementTimer.IsDone())
        {
            fluidMovementTimer.Reset();
            Vector2 footprintSize = Vector2.one;
            if (Author != null)
            {
                footprintSize = Tools.GetCollisionSize(Author);
            }
            // Add small decal to prvent collision issues with walls
            footprintSize = footprintSize + new Vector2(0.1f, 0.1f) * 2;
            // Opposite corners of the padded box, offset a further 0.1; the pair used depends on
            // travel direction.
            Vector2[] decalRaycastTopRight = new Vector2[2]
            {
                new Vector2((footprintSize.x / 2) + 0.1f, (footprintSize.y / 2) + 0.1f),
                new Vector2(-(footprintSize.x / 2) - 0.1f, -(footprintSize.y / 2) - 0.1f)
            };
            Vector2[] decalRaycastTopLeft = new Vector2[2]
            {
                new Vector2(-(footprintSize.x / 2) - 0.1f, (footprintSize.y / 2) + 0.1f),
                new Vector2((footprintSize.x / 2) + 0.1f, -(footprintSize.y / 2) - 0.1f)
            };
            // After a previous skip of d entries the lookahead reaches d plus half the range, but
            // never less than fluidMovementRange; e.g. range 10, d 4 gives max(10, 9) = 10.
            float lookahead = Mathf.Max(this.fluidMovementRange,
                this.fluidMovementPathDecal != 0 ? this.fluidMovementPathDecal + Mathf.FloorToInt(this.fluidMovementRange / 2) : this.fluidMovementRange);
            // Capped at the last path index so CurrentPath[i] stays in range.
            float testRange = Mathf.Min(lookahead, CurrentPath.Count - 1);
            fluidMovementPathDecal = 0;
            this.nextPathPosition = this.originalNextPathPosition;
            // Test range
            for (int i = Mathf.FloorToInt(testRange); i > 0 && CurrentPath.Count > 1; i--)
            {
                // Decal on fluid movement just in case it can raycast two tiles
                Vector2 nextPosition = CurrentPath[i];
                Vector2[] decalRaycast = new Vector2[3] { Vector2.zero, Vector2.zero, Vector2.zero };
                Vector2 vectorDirection = nextPosition - Author.transform.position.ToVector2();
                Vector2[] decalRaycastTopDirection = null;
                // X
                if (vectorDirection.x < 0)
                {
                    decalRaycastTopDirection = decalRaycastTopRight;
                }
                else
                {
                    decalRaycastTopDirection = decalRaycastTopLeft;
                }
                // Y
                if (vectorDirection.y < 0)
                {
                    decalRaycastTopDirection = decalRaycastTopDirection != decalRaycastTopRight ? decalRaycastTopRight : decalRaycastTopLeft;
                }
                decalRaycast[1] = decalRaycastTopDirection[0];
                decalRaycast[2] = decalRaycastTopDirection[1];

                bool hasNoObstacle = true;
                bool hasRaycastNoObstacle = false;
                // The centre ray and both corner rays must all be clear; one blocked ray rejects
                // this candidate.
                foreach (Vector2 decal in decalRaycast)
                {
                    hasRaycastNoObstacle = RaycastTools.hasNoObstacleOnRayCast(Author, Author.transform.position.ToVector2() + decal, CurrentPath[i] + decal, fluidMovementRange,
                        fluidMovementPassLayersMask, fluidMovementCollisionLayersMask);
                    if (!hasRaycastNoObstacle)
                    {
                        hasNoObstacle = false;
                        break;
                    }
                }
                if (!hasNoObstacle)
                {
                    continue;
                }
                else
                {
                    this.nextPathPosition = CurrentPath[i];
                    // Records how many path entries to drop on arrival: indices 0 through i.
                    fluidMovementPathDecal = i + 1;
                    break;
                }
            }
        }
    }

    /**
     * characterSize must be a multiple of PathfindingEngine.PATHFINDING_STEP
     * If PathfindingEngine.PATHFINDING_STEP = 1 there is nothing to do
     * If PathfindingEngine.PATHFINDING_STEP = 0.5 characterSize.x & characterSize.y are intrinsically * 2
     */
    private AStar2DEngine GetPathfindingSearcher(Vector2 characterSize)
    {
        // Bodies smaller than one step, or all bodies when onlyOneSize is set, share the single
        // step-sized searcher.
        if (onlyOneSize || Math.Max(characterSize.x, characterSize.y) < PathfindingEngine.PATHFINDING_STEP)
        {
            characterSize = new Vector2((float)PathfindingEngine.PATHFINDING_STEP, (float)PathfindingEngine.PATHFINDING_STEP);
        }
        // Test if actual Searcher size is correct
        foreach (KeyValuePair<Vector2, AStar2DEngine> kv in this.pfSearchers)
        {
            // Exact Vector2 match, so sizes differing only slightly each build their own routes.
            if (kv.Key == characterSize)
            {
                return kv.Value;
            }
        }
        IRoutes2DMap routes = PathfindingEngine.GetRoutesFromMap(this.Map, characterSize);
        if (routes == null)
        {
            // Nothing is cached on failure, so the next request retries building routes.
            return null;
        }
        pfSearchers.Add(characterSize, new AStar2DEngine(this.Map, routes));
        return pfSearchers[characterSize];
    }

    public void PrintMapRoutesTest(Vector2 size)
    {
        AStar2DEngine engine = GetPathfindingSearcher(size);
        if (engine == null)
        {
            return;
        }
        IRoutes2DMap routes = engine.routes;
        // Debug aid: one trigger box per route position, one step in size, grouped under a parent
        // named by size.
        GameObject routesGameObject = new GameObject("Routes_Size_" + size.x + "_" + size.y);
        routesGameObject.transform.position = Vector2.zero;
        foreach (Vector2 route in routes.GetAllPositions())
        {
            GameObject aRoute = new GameObject(route.x + "_" + route.y);
            aRoute.transform.parent = routesGameObject.transform;
            aRoute.transform.position = new Vector3(route.x, route.y, 0);
            BoxCollider2D collider = aRoute.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            collider.size = new Vector2((float)PathfindingEngine.PATHFINDING_STEP, (float)PathfindingEngine.PATHFINDING_STEP);
        }
    }
    #endregion
}
