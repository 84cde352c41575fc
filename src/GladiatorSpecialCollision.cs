using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Trigger on the gladiator's "SpecialCollision" child. On the server, a dash hurts each other
/// gladiator it touches once, by dashDamage through the DASH_DAMAGE modifiers; the gladiator cleans
/// it when a dash starts, so each dash starts with nobody touched.
/// </summary>
public class GladiatorSpecialCollision : MonoBehaviour
{
	public float dashDamage = 10f;

	private List<Gladiator> touched = new List<Gladiator>();

	void OnTriggerEnter2D(Collider2D other)
	{
		OnTriggerStay2D(other);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		Gladiator gladiator = other.GetComponent<Gladiator>();
		Gladiator self = transform.parent.GetComponent<Gladiator>();
		if (!NetworkServer.active || gladiator == null || gladiator == self || !self.IsCurrentlyDashing || touched.Contains(gladiator))
			return;
		touched.Add(gladiator);
		GameCoreFunction.Damage(gladiator.gameObject, self.SkillSystem.UpdateValue(ModifierStatType.DASH_DAMAGE, dashDamage), self.PlayerData, self.gameObject, false, false);
	}

	public void Clean()
	{
		touched.Clear();
	}
}
