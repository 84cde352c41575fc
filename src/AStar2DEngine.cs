/*
 * Finds grid paths with A* over cells of PathfindingEngine.PATHFINDING_STEP world units. The route
 * map marks which cells are walkable and lists each cell's neighbours. The constructor sizes every
 * per-cell array from the map and builds one node per cell. Search resets the open, closed and
 * runtime maps, the came-from grid and the heap, then expands nodes in F order and rebuilds the
 * path by following came-from links back from the goal. The search-space grid, the three
 * OpenCloseMaps and the heap all hold the same node objects, so each search overwrites the cost
 * fields and flags the previous one left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AStar2DEngine {
	/// <summary>
	/// One grid cell: G is the cost so far in steps, H the estimate to the goal and F their sum,
	/// which the heap orders by. Index is the heap slot that PriorityQueue writes so that Update
	/// can find the node.
	/// </summary>
	protected class AStarPathNode : IComparer<AStarPathNode>, IIndexedObject
	{
		public AStarPathNode(Vector2 vector, bool walkable)
		{
			Vector = vector;
            IsWalkable = walkable;
		}

        /// <summary>
        /// Presence flag read by every OpenCloseMap; since the same node sits in several maps, Add,
        /// Remove and Clear on one map change what the others report.
        /// </summary>
        public bool isAccessible = true;
		/// <summary>
		/// This instance serves only as the IComparer for the heap; Compare reads its two
		/// arguments, never this node.
		/// </summary>
		public static readonly AStarPathNode Comparer = new AStarPathNode (new Vector2(0, 0), false);
        public Vector2 Vector { get; internal set; }
        public bool IsWalkable;
        public int Index { get; set; }
        public float X { get { return Vector.x; } }
        public float Y { get { return Vector.y; } }
        public double G;
        public double H;
        public double F;

        public int Compare(AStarPathNode x, AStarPathNode y)
        {
			 if (x.F < y.F) return -1;
			 if (x.F > y.F) return 1;
			 return 0;
        }
    }

	public IRoutes2DMap routes;

    public AStar2DEngine(IPathfindingMap map, IRoutes2DMap routes)
    {
        // ctpfs rounds up to whole steps: a width of 10 gives 20 cells, a width of 10.2 gives 21.
        WidthPFS = ctpfs(map.GetMapWidth());
        HeightPFS = ctpfs(Mathf.CeilToInt(map.GetMapHeight()));
		this.routes = routes;
		m_SearchSpacePFS = new AStarPathNode[WidthPFS, HeightPFS];
		m_ClosedSetPFS = new OpenCloseMap(WidthPFS, HeightPFS);
		m_OpenSetPFS = new OpenCloseMap(WidthPFS, HeightPFS);
		m_CameFromPFS = new AStarPathNode[WidthPFS, HeightPFS];
		m_RuntimeGridPFS = new OpenCloseMap(WidthPFS, HeightPFS);
		// Heap capacity is ten entries per cell.
		m_OrderedOpenSetPFS = new PriorityQueue<AStarPathNode>(AStarPathNode.Comparer, WidthPFS * HeightPFS * 10);
        // Every cell gets a node before any search, so Search can index m_SearchSpacePFS directly.
        for (int x = 0; x < WidthPFS; x++)
        {
            for (int y = 0; y < HeightPFS; y++)
            {
				UpdateSearchSpace(x, y);
            }
        }
    }

	public int WidthPFS { get; private set; }
	public int HeightPFS { get; private set; }

	// Transform of real unit in PathfindingStep to integer
	static int ctpfs(float unit) {
		// Divides by the step and adds one when the remainder exceeds 0.001: 3.2 gives 6 plus 1,
		// so 7; 3.0 gives 6; 3.0004 also gives 6.
		return (int) (unit / PathfindingEngine.PATHFINDING_STEP) + ((unit % PathfindingEngine.PATHFINDING_STEP) > 0.001f ? 1 : 0);
	}
	// Transform a value in stepWithop to real unit
	float ctnu(int unitWithSteps) {
		return unitWithSteps * (float)PathfindingEngine.PATHFINDING_STEP;
	}

	/// <summary>
	/// Replaces the node of one cell; the cell is walkable only when the route map lists
	/// destinations for its world position, so call this after the routes at that cell change.
	/// </summary>
	public void UpdateSearchSpace(int xPFS, int yPFS) {
		m_SearchSpacePFS [xPFS, yPFS] = new AStarPathNode (
			new Vector2 (
				ctnu(xPFS),
				ctnu(yPFS)
			),
			routes.GetDestinations (new Vector2 (ctnu(xPFS), ctnu(yPFS))) != null);
	}

	AStarPathNode cacheItem;
	static readonly double SQRT_2 = Math.Sqrt(2.0);
	private OpenCloseMap m_ClosedSetPFS;
	private OpenCloseMap m_OpenSetPFS;
	private PriorityQueue<AStarPathNode> m_OrderedOpenSetPFS;
	private AStarPathNode[,] m_CameFromPFS;
	private OpenCloseMap m_RuntimeGridPFS;
	private AStarPathNode[,] m_SearchSpacePFS;

    public LinkedList<Vector2> Search(Vector2 inStartNode, Vector2 inEndNode)
    {
		// World positions snap to cells through ctpfs, which rounds up, so 1.2 lands on cell 3, at
		// world 1.5.
		AStarPathNode startNode = m_SearchSpacePFS [ctpfs(inStartNode.x), ctpfs(inStartNode.y)];
		AStarPathNode goalNode = m_SearchSpacePFS [ctpfs(inEndNode.x), ctpfs(inEndNode.y)];

		if (startNode == goalNode) {
			// Same cell: the path is just the requested end position, not snapped to the grid.
			return new LinkedList<Vector2> (new Vector2[]{inEndNode});
		}

        // Reused for every expansion; StoreNeighborNodes overwrites all four slots each time.
        AStarPathNode[] neighborNodes = new AStarPathNode[4];

        // Clearing marks every node held by these maps as absent and empties their slots, so
        // nothing from a previous search reads as open or closed.
        m_ClosedSetPFS.Clear();
        m_OpenSetPFS.Clear();
        m_RuntimeGridPFS.Clear();
        m_OrderedOpenSetPFS.Clear();

        // Came-from links must be reset because reconstruction stops only at a null link.
        for (int x = 0; x < WidthPFS; x++)
        {
            for (int y = 0; y < HeightPFS; y++)
            {
                m_CameFromPFS[x, y] = null;
            }
        }

        startNode.G = 0;
        startNode.H = Heuristic(startNode, goalNode);
        startNode.F = startNode.H;
        // The start goes into both the open map, which answers membership and emptiness, and the
        // heap, which yields the lowest F.
        m_OpenSetPFS.Add(startNode);
		m_OrderedOpenSetPFS.Push (startNode);

        // The runtime map holds the nodes whose G, H and F were set in this search; its indexer
        // returns the same node object.
        m_RuntimeGridPFS.Add(startNode);

        int debug_count = 0;
        while (!m_OpenSetPFS.IsEmpty)
        {
			AStarPathNode currentNode = m_OrderedOpenSetPFS.Pop ();

            // Compared by position, so any node at the goal cell's coordinates ends the search.
            if (currentNode.Vector == goalNode.Vector)
            {
											// Reconstruction starts at the goal's predecessor and
											// walks back to the start, whose link stays null;
											// appending the goal then makes the list run from
											// start to goal.
											LinkedList<Vector2> path = ReconstructPath(m_CameFromPFS, m_CameFromPFS[ctpfs(goalNode.X), ctpfs(goalNode.Y)]);
								path.AddLast(goalNode.Vector);
                return path;
            }

            // Order matters: Remove clears the shared isAccessible flag and the closed-set Add
            // below sets it again, which keeps m_RuntimeGridPFS[currentNode] non-null at the G
            // lookup.
            m_OpenSetPFS.Remove(currentNode);

            m_ClosedSetPFS.Add(currentNode);

            StoreNeighborNodes(currentNode, neighborNodes);

            for (int i = 0; i < neighborNodes.Length; ++i)
            {
                var neighbourNode = neighborNodes[i];
				if (neighbourNode == null) {
					continue;
				}

                // A neighbour is skipped when the route map lists no destinations from it.
                if (!neighbourNode.IsWalkable)
                {
                    continue;
                }

                if (m_ClosedSetPFS.Contains(neighbourNode))
                {
                    continue;
                }

                debug_count++;
                bool isStoreInOpenSet;
                // G counts steps: a straight move adds 1 and a diagonal adds the square root of 2.
                double tentativeG = m_RuntimeGridPFS[currentNode].G + NeighborDistance(currentNode, neighbourNode);
                bool isNewNode = false;
                if (!m_OpenSetPFS.Contains(neighbourNode))
                {
                    m_OpenSetPFS.Add(neighbourNode);
                    isStoreInOpenSet = true;
                    isNewNode = true;
                }
                else if (tentativeG < m_RuntimeGridPFS[neighbourNode].G)
                {
                    // A better route to a node that is already open: its G drops, so its heap
                    // entry must move up.
                    isStoreInOpenSet = true;
                }
                else
                {
                    isStoreInOpenSet = false;
                }

                if (isStoreInOpenSet)
                {
					// Came-from is indexed by the neighbour's cell, so a later, better route
					// overwrites the earlier link.
					m_CameFromPFS[ctpfs(neighbourNode.X), ctpfs(neighbourNode.Y)] = currentNode;
                    if (!m_RuntimeGridPFS.Contains(neighbourNode))
                    {
                        m_RuntimeGridPFS.Add(neighbourNode);
                    }
                    m_RuntimeGridPFS[neighbourNode].G = tentativeG;
                    m_RuntimeGridPFS[neighbourNode].H = Heuristic(neighbourNode, goalNode);
                    // These writes change the node object already in the heap, which is why it is
                    // re-sifted with Update rather than pushed a second time.
                    m_RuntimeGridPFS[neighbourNode].F = m_RuntimeGridPFS[neighbourNode].G + m_RuntimeGridPFS[neighbourNode].H;
                    if (isNewNode)
                    {
						m_OrderedOpenSetPFS.Push (neighbourNode);
                    }
                    else
                    {
						m_OrderedOpenSetPFS.Update (neighbourNode);
                    }
                }
            }
        }
        // The open set ran out without reaching the goal, so there is no path and callers get
        // null.
        return null;
    }

    private LinkedList<Vector2> ReconstructPath(AStarPathNode[,] came_from, AStarPathNode current_node)
    {
                    LinkedList<Vector2> result = new LinkedList<Vector2>();
                ReconstructPathRecursive(came_from, current_node, result);
                return result;
            }

    private void ReconstructPathRecursive(AStarPathNode[,] came_from, AStarPathNode current_node, LinkedList<Vector2> result)
    {
		// Recursion depth equals the path length, and positions are appended while unwinding, so
		// the earliest node comes first.
		cacheItem = came_from[ctpfs(current_node.X), ctpfs(current_node.Y)]; // avoid multiple indexer hit for better performance
        if (cacheItem != null)
        {
					ReconstructPathRecursive(came_from, cacheItem, result);
				result.AddLast(current_node.Vector);
        }
        else
        {
				result.AddLast(current_node.Vector);
        }
    }

    protected virtual double Heuristic(AStarPathNode inStart, AStarPathNode inEnd)
    {
        // Euclidean distance in world units between the two node positions.
        return Math.Sqrt((inStart.X - inEnd.X) * (inStart.X - inEnd.X) + (inStart.Y - inEnd.Y) * (inStart.Y - inEnd.Y));
    }

    /// <summary>
    /// The rounded sum of the axis offsets, in path steps, picks the cost: 1 for a straight step, the square root
    /// of 2 for a diagonal step. Any other value throws ApplicationException.
    /// </summary>
    protected virtual double NeighborDistance(AStarPathNode inStart, AStarPathNode inEnd)
    {
        float dx = Mathf.Abs(inStart.X - inEnd.X);
        float dy = Mathf.Abs(inStart.Y - inEnd.Y);
		// One step on one axis sums to 1; a diagonal of 0.5 by 0.5 sums to 1.0 world units, which
		// is 2 steps.
		int d = Mathf.RoundToInt ((dx + dy) / (float)PathfindingEngine.PATHFINDING_STEP);

        switch (d)
        {
				case 1: return 1;
				case 2: return SQRT_2;
				// Zero means both nodes share a position.
				case 0: return 0;
				default:
                throw new ApplicationException();
        }
    }

    private void StoreNeighborNodes(AStarPathNode inAround, AStarPathNode[] inNeighbors)
    {
		// Neighbours come from the route map, not from grid adjacency, and only the first four
		// destinations are taken; missing slots become null, which Search skips.
		List<Vector2> destinations = routes.GetDestinations (inAround.Vector);
		for (int i = 0; i < 4; i++) {
			if (destinations == null || i >= destinations.Count ()) {
				inNeighbors [i] = null;
			} else {
				inNeighbors[i] = m_SearchSpacePFS [ctpfs(destinations [i].x), ctpfs(destinations [i].y)];
			}
		}
    }

    /// <summary>
    /// Set of nodes keyed by grid cell: a cell counts as present when its slot holds a node whose
    /// isAccessible flag is true.
    /// </summary>
    private class OpenCloseMap
    {
        private AStarPathNode[,] m_Map;
		private AStarPathNode cacheAStarPathNode;

        public OpenCloseMap(int inWidth, int inHeight)
        {
            m_Map = new AStarPathNode[inWidth, inHeight];
            Width = inWidth;
            Height = inHeight;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Count follows Add and Remove calls, not slot contents, so IsEmpty relies on every Remove
        /// matching an earlier Add.
        /// </summary>
        public int Count { get; private set; }

        public AStarPathNode this[int x, int y]
        {
            get {
                if (m_Map [x, y] == null || !m_Map [x, y].isAccessible) {
                    return null;
                }
                return m_Map [x, y];
                }
        }

        public AStarPathNode this[AStarPathNode Node]
        {
            get
            {
				cacheAStarPathNode = m_Map [ctpfs(Node.X), ctpfs(Node.Y)];
				if (cacheAStarPathNode == null || !cacheAStarPathNode.isAccessible) {
					return null;
				}
				return cacheAStarPathNode;
            }
        }
		
		public bool IsEmpty { get { return Count == 0; } }

        public void Add(AStarPathNode inValue)
        {
            Count++;
            // Setting the flag also makes the node visible again in any other map that still holds
            // it.
            inValue.isAccessible = true;
			m_Map[ctpfs(inValue.X), ctpfs(inValue.Y)] = inValue;
        }
        public bool Contains(AStarPathNode inValue)
        {
			AStarPathNode v = m_Map [ctpfs(inValue.X), ctpfs(inValue.Y)];
			if (v == null || !v.isAccessible) {
				return false;
			}
			return true;
        }
        public void Remove(AStarPathNode inValue)
        {
            Count--;
			// Expects the cell's slot to hold a node; an empty slot throws NullReferenceException.
			m_Map[ctpfs(inValue.X), ctpfs(inValue.Y)].isAccessible = false;
        }

        /// <summary>
        /// The arrays stay allocated and are only emptied, which avoids building new arrays
        /// for every search.
        /// </summary>
        public void Clear()
        {
            Count = 0;
            int width = Width;
            int height = Height;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
					if (m_Map [x, y] != null) {
						m_Map[x, y].isAccessible = false;
					}
					// The slot is emptied too: the node is shared by the three maps, so a flag set by
					// another map would otherwise make it look present here again.
					m_Map[x, y] = null;
                }
            }
        }
    }
}
