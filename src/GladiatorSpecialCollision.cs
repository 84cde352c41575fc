using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trigger on the gladiator's "SpecialCollision" child. It remembers the other gladiators it has
/// touched since it was last cleaned; the gladiator cleans it when a dash starts, so each dash
/// starts with nobody touched.
/// </summary>
public class GladiatorSpecialCollision : MonoBehaviour
{
	private List<Gladiator> touched = new List<Gladiator>();

	void OnTriggerEnter2D(Collider2D other)
	{
		Gladiator gladiator = other.GetComponent<Gladiator>();
		if (gladiator != null && gladiator.transform != transform.parent && !touched.Contains(gladiator))
			touched.Add(gladiator);
	}

	public void Clean()
	{
		touched.Clear();
	}
}
