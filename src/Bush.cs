using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One bush tile. Touching bush tiles form one bush with a shared id; a gladiator standing on a
/// tile of a bush is in that bush (Gladiator hides itself through GetBushId). hiddenGladiators
/// lists, per bush id, every gladiator that has been in it, so shots can keep their collisions with
/// them in step (Bullet.UpdateBushCollision).
/// </summary>
public class Bush : NetworkBehaviour
{
	/// <summary>
	/// Depth of the bush tiles, set by the map rule.
	/// </summary>
	public static float zLayer;

	public static Dictionary<int, List<GladiatorBushData>> hiddenGladiators = new Dictionary<int, List<GladiatorBushData>>();

	private static List<Bush> bushes = new List<Bush>();

	private static int nextBushId;

	/// <summary>
	/// The tile's "position" property: which part of a bush this tile draws.
	/// </summary>
	[SyncVar]
	public int position;

	private int bushId = -1;

	public int Networkposition
	{
		get { return position; }
		set { SetSyncVar(value, ref position, 1U); }
	}

	/// <summary>
	/// Forgets the previous map's bushes; called before a map is built.
	/// </summary>
	public static void Reset()
	{
		bushes.Clear();
		hiddenGladiators = new Dictionary<int, List<GladiatorBushData>>();
		nextBushId = 0;
	}

	void Start()
	{
		bushId = nextBushId++;

		// Joins the bushes of every neighbouring tile into this one.
		foreach (Bush other in bushes)
		{
			if (other == null || other.bushId == bushId)
				continue;

			Vector2 gap = (other.transform.position - transform.position).ToVector2();
			if (Mathf.Abs(gap.x) + Mathf.Abs(gap.y) < 1.01f)
			{
				int oldId = other.bushId;
				foreach (Bush b in bushes)
				{
					if (b != null && b.bushId == oldId)
						b.bushId = bushId;
				}
			}
		}

		bushes.Add(this);
	}

	void OnDestroy()
	{
		bushes.Remove(this);
	}

	/// <summary>
	/// Id of the bush the gladiator stands in, or -1; records it in hiddenGladiators.
	/// </summary>
	public static int GetBushId(Gladiator gladiator)
	{
		int id = -1;
		Vector3 p = gladiator.transform.position;

		foreach (Bush bush in bushes)
		{
			if (bush == null)
				continue;

			Vector3 b = bush.transform.position;
			if (Mathf.Abs(p.x - b.x) <= 0.5f && Mathf.Abs(p.y - b.y) <= 0.5f)
			{
				id = bush.bushId;
				break;
			}
		}

		foreach (List<GladiatorBushData> list in hiddenGladiators.Values)
		{
			list.RemoveAll(gbd => gbd.gladiator == null);
		}

		if (id >= 0)
		{
			if (!hiddenGladiators.ContainsKey(id))
				hiddenGladiators.Add(id, new List<GladiatorBushData>());

			if (!hiddenGladiators[id].Exists(gbd => gbd.gladiator == gladiator))
				hiddenGladiators[id].Add(new GladiatorBushData { gladiator = gladiator });
		}

		return id;
	}
}
