/*
 * Moves the rigidbody in one of four directions and points the sight object the same way. Each
 * time the tree runs, it turns the direction one step when a sight target is within 1.5 units. The
 * check then hands over to the move action.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Sample_AISightRule : IAIRule
{
    public GameObject gameObjectSight;
    private Sight2DListener sight;
    public float speed = 5;
    // Direction from 0 to 3
    private int direction;

    #region MONOBEHAVIOURS
    private void Start()
    {
    }

    private void Awake()
    {
        sight = gameObjectSight.GetComponent<Sight2DListener>();
        direction = 0;
    }

    private void Update()
    {
    }
    #endregion

    public override ITreeBehaviorsElement BuildTreeBehavior()
    {
        TBAction seekPlayer = new TBAction(() =>
        {
            Vector2 toDest = Vector2.zero;
            switch (direction)
            {
                case 0:
                    toDest = Vector2.up;
                    sight.transform.forward = Vector3.up;
                    break;
                case 1:
                    toDest = -Vector2.right;
                    sight.transform.forward = Vector3.left;
                    break;
                case 2:
                    toDest = -Vector2.up;
                    sight.transform.forward = Vector3.down;
                    break;
                case 3:
                    toDest = Vector2.right;
                    sight.transform.forward = Vector3.right;
                    break;
            }
            // The step is speed times frame time: at speed 5 and a deltaTime of 0.02 the body
            // moves 0.1 units.
            GetComponent<Rigidbody2D>().MovePosition(GetComponent<Rigidbody2D>().position + toDest * speed * Time.deltaTime);
        });

        TBAction checkIfPlayerIsNear = new TBAction(() =>
        {
            // Limits each call to one turn, however many targets are near.
            bool decalled = false;
            foreach (GameObject go in sight.Targets)
            {
                // Nee not to search walls...
                if (!decalled && Vector3.Distance(go.transform.position, transform.position) <= 1.5f)
                {
                    // Wraps with modulo, so direction 3 (right) turns to 0 (up).
                    direction = (direction + 1) % 4;
                    decalled = true;
                }
            }
        });
        // Select in the closest action
        checkIfPlayerIsNear.SetNextElement(seekPlayer);

        // The check is the root, so it always runs before the move it links to.
        return checkIfPlayerIsNear;
    }
}
