/*
 * Moves a Rigidbody2D by offsets that ease in over time: AddForce queues an offset and a duration,
 * and each FixedUpdate sums how far every queued offset advanced this step, moves the body by that
 * sum, and drops finished entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class Force2DSimulation : MonoBehaviour {
	Rigidbody2D rb;
	List<SimulatedForce> forces = new List<SimulatedForce>();
	public Vector2 CurrentAppliedForce { get; private set;}
	void Start () {
		rb = GetComponent<Rigidbody2D>();
	}
	
	void Update () {
	}
	void FixedUpdate() {
		Vector2 appliedForce = Vector2.zero;
		// Walking backwards lets RemoveAt drop an entry without skipping the next.
		for (int i =  forces.Count - 1; i >= 0; i--) {
			SimulatedForce simulatedForce = forces [i];
			// 前回の値
			var old = Vector2.Lerp (Vector2.zero, simulatedForce.force, currentEasing (simulatedForce.currentT));
			// A zero delay gives infinity here, which the clamp turns into 1, so the whole offset
			// applies in one step.
			simulatedForce.currentT += Time.fixedDeltaTime / simulatedForce.delay;
			simulatedForce.currentT = simulatedForce.currentT > 1 ? 1 : simulatedForce.currentT;
			var current = Vector2.Lerp (Vector2.zero, simulatedForce.force, currentEasing (simulatedForce.currentT));
			// Only the step's increase is added, so over all steps the body moves exactly by
			// force.
			appliedForce += current - old;
			if (simulatedForce.currentT >= 0.9999f) {
				forces.RemoveAt (i);
			}
		}
		if (appliedForce != Vector2.zero) {
			rb.MovePosition (rb.position + appliedForce);
		}
		CurrentAppliedForce = appliedForce;
	}

	public void AddForce(Vector2 force, float delay){
		this.forces.Add (new SimulatedForce{ force = force, delay = delay, currentT = 0 });
	}

	/// <summary>
	/// Cubic ease-out, (t-1)^3+1: 0 at t=0, 1 at t=1, 0.875 at t=0.5.
	/// </summary>
	float currentEasing(float t){
		t--;
		return t * t * t + 1f;
	}

	public bool IsForceActive() {
		return forces.Count > 0;
	}
}
