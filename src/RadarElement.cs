using UnityEngine;

/// <summary>
/// One radar marker (made by RadarUI). It sits where its author lies around the local fighter (or
/// the camera when there is none), scaled so that radarSystem.distanceMax reaches the radar's edge;
/// farther authors stay on the edge in their direction. It removes itself once duration seconds
/// have passed since timeStart.
/// </summary>
public class RadarElement : MonoBehaviour
{
	public RadarUI radarSystem;
	public GameObject author;
	public Gladiator gladiator;
	public float duration;
	public float timeStart;

	void Update()
	{
		if (Time.timeSinceLevelLoad >= timeStart + duration)
		{
			Destroy(gameObject);
			return;
		}

		ForceUpdate();
	}

	public void ForceUpdate()
	{
		if (author == null || radarSystem == null)
			return;

		Vector3 center;
		if (PlayerData.LOCAL_PLAYERDATA != null && PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null)
			center = PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.transform.position;
		else
			center = Camera.main.transform.position;

		Vector2 offset = (author.transform.position - center).ToVector2() / radarSystem.distanceMax;
		if (offset.magnitude > 1f)
			offset = offset.normalized;

		RectTransform radar = radarSystem.transform as RectTransform;
		float radius = radar != null ? radar.rect.width / 2f : 0f;

		transform.localPosition = (offset * radius).ToVector3(0f);
	}
}
