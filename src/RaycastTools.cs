/*
 * 2D line-of-sight tests on Physics2D.RaycastAll. isOnRayCast asks whether the target is reached
 * along a ray before any collision-layer collider, skipping the author, and hasNoObstacleOnRayCast
 * asks whether any collision-layer collider lies between two points. Shorter overloads fill in the
 * start from the author and the direction towards the target.
 */
using UnityEngine;

public class RaycastTools  {

	/// <summary>
	/// Holds the hits of the latest isOnRayCast call, replaced on every call.
	/// </summary>
	private static RaycastHit2D[] isOnRayCasthitsCache;

    public static bool isOnRayCast(Vector3 position, GameObject target, float distance, LayerMask passLayerMasks, LayerMask collisionLayerMask)
    {
        return isOnRayCast(null, position, target, distance, passLayerMasks, collisionLayerMask);
    }

    public static bool isOnRayCast(GameObject author, GameObject target, float distance, LayerMask passLayerMasks, LayerMask collisionLayerMask)
    {
        // author must not be null here, since its position is read.
        return isOnRayCast(author, author.transform.position, target, distance, passLayerMasks, collisionLayerMask);
    }

    public static bool isOnRayCast(GameObject author, Vector3 position, GameObject target, float distance, LayerMask passLayerMasks, LayerMask collisionLayerMask)
    {
        // z is zeroed so the direction stays in the 2D plane; the same x and y for both points
        // gives a zero direction.
        Vector3 direction = Vector3.Normalize(new Vector3(target.transform.position.x - position.x, target.transform.position.y - position.y, 0));
        return isOnRayCast(author, position, target, direction, distance, passLayerMasks, collisionLayerMask);
    }

    public static bool isOnRayCast(GameObject author, Vector3 position, GameObject target, Vector3 direction, float distance, LayerMask passLayerMask, LayerMask collisionLayerMask)
    {
        // Range is checked in 3D, z included, before any cast.
        float distanceBetween = Vector3.Distance(position, target.transform.position);
        if (distanceBetween > distance)
        {
            return false;
        }

        // Si l'objet n'est pas du même layer
        if ((passLayerMask & ( 1 << target.layer) ) != 1 << target.layer )
        {
            return false;
        }

        // The union of both masks lets the ray see pass-layer objects, including the target, as
        // well as blockers.
        LayerMask layerMask = 0;
        layerMask = layerMask | passLayerMask;
        layerMask = layerMask | collisionLayerMask;

        GameObject hitObject = null;
        // Reaches one unit past the target, capped at distance: a target 4 away with distance 10
        // casts 5.
        isOnRayCasthitsCache = Physics2D.RaycastAll( position.ToVector2(),direction, Mathf.Min(distanceBetween +1, distance) , layerMask);
        // RaycastAll returns hits ordered by distance, so whichever of the target or a blocker
        // comes first decides.
        for (int i = 0; i < isOnRayCasthitsCache.Length; i++)
        {
            if (isOnRayCasthitsCache[i].collider != null)
            {
                hitObject = isOnRayCasthitsCache[i].collider.gameObject;
                if (hitObject.Equals(target))
                {
                    return true;
                }
                
                // Si object aggresseur on passe
                if (author != null && hitObject.Equals(author))
                {
                    continue;
                }

                // Si collider on retourne false
                LayerMask layer = 1 << hitObject.layer;
                // Pass-layer hits other than the target are passed over; a collision-layer hit
                // ends the search.
                if ((collisionLayerMask & layer) == layer)
                {
                    return false;
                }
            }
        }
        return false;
    }

    public static bool hasNoObstacleOnRayCast(GameObject author, Vector2 position, Vector2 positionTarget, float distance, LayerMask passLayerMasks, LayerMask collisionLayerMask)
    {
        Vector2 direction = (positionTarget - position ).normalized;
        return hasNoObstacleOnRayCast(author, position, positionTarget, direction, distance, passLayerMasks, collisionLayerMask);
    }

    public static bool hasNoObstacleOnRayCast(GameObject author, Vector2 position, Vector2 positionTarget, Vector2 direction, float distance, LayerMask passLayerMask, LayerMask collisionLayerMask)
    {
        // Casts exactly to positionTarget, without the one-unit margin used by isOnRayCast.
        float distanceBetween = Vector3.Distance(position, positionTarget);
        if (distanceBetween > distance)
        {
            return false;
        }


        LayerMask layerMask = 0;
        layerMask = layerMask | passLayerMask;
        layerMask = layerMask | collisionLayerMask;
        RaycastHit2D[] hits = Physics2D.RaycastAll(position, direction, distanceBetween , layerMask);


        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider != null)
            {
                GameObject hitObject = hits[i].collider.gameObject;

                // Si object aggresseur on passe
                if (author != null && hitObject.Equals(author))
                {
                    continue;
                }

                // Si collider on retourne false
                LayerMask layer = 1 << hitObject.layer;
                if ((collisionLayerMask & layer) == layer)
                {
                    return false;
                }
            }
        }

        // Also true when nothing is hit at all.
        return true;
    }
}
