using System.Collections.Generic;
using UnityEngine;

public class NoiseDetail {
	public NoiseDetail (Vector2 position, float time, GameObject author) {
		Position = position;
		Time = time;
		Author = author;
	}

	public Vector2 Position { get; set; }

	public float Time { get; set; }

	public GameObject Author { get; set; }

	/// <summary>
	/// power is the radius of the overlap circle in world units. Every listener reached gets the
	/// same NoiseDetail instance, once per collider it owns.
	/// </summary>
	public static void ApplyNoise (NoiseDetail noise, float power) {
		Collider2D[] colliders = Physics2D.OverlapCircleAll (noise.Position, power);
		foreach (Collider2D collider in colliders) {
			if (collider.gameObject.GetComponent<NoiseListener>() != null) {
				collider.gameObject.GetComponent<NoiseListener> ().AddNoise (noise);
			}
		}
	}
}

/// Noise listener
[RequireComponent(typeof(Rigidbody2D))]
public class NoiseListener : MonoBehaviour {
	/// <summary>
	/// A negative value keeps noises forever. Otherwise a noise is dropped once memoryTime seconds
	/// have passed since its Time.
	/// </summary>
	public float memoryTime = -1F;
	/// list of current noise
	public List<NoiseDetail> Noises { get; set; }

	void Awake () {
		Noises = new List<NoiseDetail> ();
	}

	void Update () {
		// Clear the noises that are older than the memory time
		if (memoryTime >= 0) {
			// Iterates backwards so RemoveAt does not shift entries that have not been checked
			// yet.
			for (int i = Noises.Count - 1; i >= 0; i--) {
				if (Noises [i].Time + memoryTime <= Time.time) {
					Noises.RemoveAt (i);
				}
			}
		}
	}

	/// <summary>
	/// Time is compared with Time.time, so noises should be stamped with that clock.
	/// </summary>
	public void AddNoise (NoiseDetail noise) {
		Noises.Add (noise);
	}
}

public class Sample_NoiseGenerator : MonoBehaviour {
	GameTimer timer;

	// Use this for initialization
	void Awake () {
		timer = new GameTimer (1F, true);
	}
	
	// Update is called once per frame
	void Update () {
		// Generate a Noise with a magnitude of 10 every second
		if (timer.IsDone()) {
			timer.ResetSynchro ();
			// Null author: the noise is not attributed to any object.
			NoiseDetail noise = new NoiseDetail (new Vector2(transform.position.x, transform.position.y), Time.time, null);
			NoiseDetail.ApplyNoise (noise, 10F);
		}
	}
}
