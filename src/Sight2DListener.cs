/*
 * Keeps a list of game objects inside a circular trigger that lie within a view cone and pass a
 * raycast check. Awake fixes the trigger radius and the forward direction. OnTriggerStay2D
 * re-checks each object at most once per updateFrequency seconds, tracked per object in
 * UpdatedTargets. OnTriggerExit2D drops the object from both lists.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// Sight listener.
[RequireComponent(typeof(CircleCollider2D))]
public class Sight2DListener : MonoBehaviour {
	public LayerMask layersMask;
	public LayerMask collisionLayerMask;

	/// You cant see yourself !
	public GameObject Author { get; set; }

	CircleCollider2D col;
	public float fieldOfViewAngle = 110F;
	public float fieldOfViewRadius = 10F;

	/// List of current visible targets
	public List<GameObject> Targets { get; set; }

	List<Tuple<GameObject, float>> UpdatedTargets { get; set; }
	/// Note : SPhere must be parallel to plane XY
	public float updateFrequency = 0.5F;

	void Awake () {
		transform.forward = new Vector3 (0, 1, 0);
		Targets = new List<GameObject> ();
		col = GetComponent<CircleCollider2D> ();
		col.radius = fieldOfViewRadius;
		col.isTrigger = true;
		UpdatedTargets = new List<Tuple<GameObject, float>> ();
	}

	void Update () {
	}

	/// Change the radius on runtime.
	public void UpdateRadius (float scale) {
		// Scales from fieldOfViewRadius, not from the current radius, so calling it twice with 2
		// still gives twice the base radius.
		col.radius = fieldOfViewRadius * scale;
	}

	void OnTriggerStay2D(Collider2D other) {
		if (Author != null && other.gameObject == Author) {
			return;
		}
		bool alreadyUpdated = false;
		int i;
		for (i = 0; i < UpdatedTargets.Count; i++) {
			if (UpdatedTargets [i].Item1 == other.gameObject) {
				alreadyUpdated = true;
				// Throttle: with updateFrequency 0.5, an object checked at 3.0 s is skipped until
				// real time passes 3.5 s.
				if (UpdatedTargets [i].Item2 + updateFrequency > Time.realtimeSinceStartup) {
					return;
				} else {
					UpdatedTargets [i].Item2 = Time.realtimeSinceStartup;
					break;
				}
			}
		}
		if(!alreadyUpdated) {
			UpdatedTargets.Add (new Tuple<GameObject, float> (other.gameObject, Time.realtimeSinceStartup));
		}
		Vector3 target = other.transform.position - transform.position;
		float angleToTarget = Vector3.Angle(target, new Vector3(transform.forward.x, transform.forward.y, target.z));
		// Passes when the angle is under half the field: 110 degrees accepts up to 55 on either
		// side of forward; an object outside the cone keeps its current membership.
		if (angleToTarget < (fieldOfViewAngle * 0.5f)) {
			if (RaycastTools.isOnRayCast(
				gameObject,
				gameObject.transform.position,
				other.gameObject,
				target,
				fieldOfViewRadius,
				layersMask,
				collisionLayerMask)) {
				if (!Targets.Contains (other.gameObject)) {
					Targets.Add (other.gameObject);
				}
			} else {
				// A failed raycast removes the object even if it had been seen before.
				Targets.Remove (other.gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		Targets.Remove (other.gameObject);
		// Dropping the timestamp lets an object that re-enters be checked at once.
		for (int i = 0; i < UpdatedTargets.Count; i++) {
			if (UpdatedTargets [i].Item1 == other.gameObject) {
				UpdatedTargets.RemoveAt (i);
				return;
			}
		}
	}
}
