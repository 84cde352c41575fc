/*
 * Builds a behaviour tree for an entity that wanders between random map tiles using the
 * Pathfinding2D component on the same object. The root selector holds a condition on an active
 * path first and the random-move action second.
 */
using UnityEngine;

[RequireComponent(typeof(Pathfinding2D))]
public class Sample_AIPathfindingRule : IAIRule
{
    // Find random tile to walk and get to it
    private Pathfinding2D pathfinding;
    public float speed = 5;
    private static System.Action fx;

    #region MONOBEHAVIOURS
    private void Start()
    {
    }

    private void Awake()
    {
        pathfinding = this.GetComponent<Pathfinding2D>();
    }

    private void Update()
    {
    }
    #endregion

    public override ITreeBehaviorsElement BuildTreeBehavior()
    {
        TBAction moveToRandomPosition = new TBAction(() =>
        {
            Vector3 targetFinal;
            do
            {
                // Picks random map coordinates and repeats until the map reports that position
                // accessible for one pathfinding step.
                targetFinal = new Vector3(Random.Range(0, pathfinding.Map.GetMapWidth()), Random.Range(0, pathfinding.Map.GetMapHeight()), 0f);
            } while (!pathfinding.Map.IsAccessible(targetFinal.x, targetFinal.y, PathfindingEngine.PATHFINDING_STEP, DirectionState.ALL, Vector2.one));
            // The return value is not read; IsPathActive reports the State that BuildPathTo set.
            this.pathfinding.BuildPathTo((Vector2)targetFinal);
            if (pathfinding.IsPathActive())
            {
                GetComponent<ArtificialIntelligence>().ResetBehavior();
            }
        });

        TBAction doNothing = new TBAction(() =>
        {
        });
        TBCondition moveToRandomCondition = new TBCondition(() => pathfinding.IsPathActive(), doNothing);

        TBSelector root = new TBSelector();

        root.Add(moveToRandomCondition);
        root.Add(moveToRandomPosition);

        return root;
    }
}
