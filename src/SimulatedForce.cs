using UnityEngine;

/// <summary>
/// One push run by Force2DSimulation: the whole offset, how long it takes, and its progress from
/// 0 to 1.
/// </summary>
public class SimulatedForce
{
	public Vector2 force;
	public float delay;
	public float currentT;
}
