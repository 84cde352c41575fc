/*
 * Keeps the radar markers. Each marker has an author, a start time and a duration. Notify calls
 * create a marker for a new author or extend an existing one. Remove, Clean and Update end a
 * marker by giving it a zero duration that starts now. Destroyed markers compare equal to null and
 * CleanElements drops them. Each frame Update renews a marker for every visible gladiator inside
 * the central part of the viewport. It also rotates and tints the direction arrow to match the
 * local gladiator.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RadarUI : MonoBehaviour {

	/// <summary>
	/// INSTANCE is assigned in Start, so it is null until this component has started.
	/// </summary>
	public static RadarUI INSTANCE;
	public RadarElement prefab;
	public Image direction;

	public Sprite enemySprite;
	public Sprite powerupSprite;

	private List<RadarElement> elements;

	// VISIBLE DISTANCE

	public float distanceMax = 16f;

	void Start()
	{
		INSTANCE = this;

		elements = new List<RadarElement>();
	}

	void CleanElements()
	{
		// The list is walked backward so that RemoveAt does not skip the entry after a removed
		// one.
		for (int i = elements.Count - 1; i >= 0; i--)
		{
			if (elements[i] == null)
				elements.RemoveAt(i);
		}
	}
	
	public void NotifyGladiator(Gladiator author, float duration, bool isEnemy)
	{
		if (author == null || PlayerData.LOCAL_PLAYERDATA == null)
			return;
		
		// The local player's own gladiator never gets a marker, and neither do ghosts (checked
		// below).
		if (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null && author.gameObject == PlayerData.LOCAL_PLAYERDATA.CurrentGladiator)
			return;

		if (author.isGhost)
			return;

		ApplyNotify(author.gameObject, author, duration, isEnemy);
	}

	public void NotifyOther(GameObject author, float duration, bool isEnemy)
	{
		if (author == null || PlayerData.LOCAL_PLAYERDATA == null)
			return;

		if (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null && author == PlayerData.LOCAL_PLAYERDATA.CurrentGladiator)
			return;

		ApplyNotify(author, null, duration, isEnemy);
	}

	void ApplyNotify(GameObject author, Gladiator glad, float duration, bool isEnemy)
	{
		CleanElements();

		for (int i = 0; i < elements.Count; i++)
		{
			RadarElement element = elements[i];

			if (element == null)
				continue;

			if (element.author == author)
			{
				// A marker is extended only if the new end is later. For example, a marker started
				// at 10 for 0.1 ends at 10.1. A call at 10.05 for 0.1 ends at 10.15, so the marker
				// restarts at 10.05. The return also keeps a second marker from being made for the
				// same author.
				if (element.timeStart + element.duration < Time.timeSinceLevelLoad + duration)
				{
					element.timeStart = Time.timeSinceLevelLoad;

					element.duration = duration;
				}

				return;
			}
		}

		CreateRadarElement(author, glad, duration, isEnemy);
	}

	public void Remove(GameObject author)
	{
		CleanElements();

		for (int i = 0; i < elements.Count; i++)
		{
			RadarElement element = elements[i];

			if (element == null)
				continue;

			if (element.author == author)
			{
				// The marker is ended, but its entry stays in the list.
				element.timeStart = Time.timeSinceLevelLoad;
				element.duration = 0f;
			}
		}
	}

	void CreateRadarElement(GameObject author, Gladiator glad, float duration, bool isEnemySprite)
	{
		// The marker becomes a child of this radar. Passing false keeps its local layout values,
		// and then it is placed at the local origin.
		RadarElement element = Instantiate(prefab, Vector3.zero, Quaternion.identity) as RadarElement;
		element.transform.SetParent(transform, false);
		element.transform.localPosition = Vector3.zero;

		element.radarSystem = this;
		element.author = author;
		element.gladiator = glad;
		element.duration = duration;
		element.timeStart = Time.timeSinceLevelLoad;

		Image icon = element.GetComponent<Image>();

		// SETUP SPRITE ICON

		icon.sprite = (isEnemySprite) ? enemySprite : powerupSprite;

		if (isEnemySprite && glad != null)
		{
			// The gladiator's color value is cast to the color enum. Enemy markers take the team
			// color; all other markers are white.
			GladiatorAvatarColorEnum col = (GladiatorAvatarColorEnum)glad.spriteManager.color;
			icon.color = col.GetTeamColor(1f);
		}
		else
			icon.color = new Color(1f, 1f, 1f, 1f);
		
		// The new marker gets a ForceUpdate before it is added to the list.
		element.ForceUpdate();
		
		CleanElements();
		elements.Add(element);
	}

	void Update()
	{
		CleanElements();

		for (int i = 0; i < elements.Count; i++)
		{
			RadarElement element = elements[i];

			if (element == null)
				continue;

			if (element.duration > 0f)
			{
				// Markers still running are ended if their author has been destroyed or their
				// gladiator has turned invisible.
				if (element.author == null || (element.author != null && element.gladiator != null && element.gladiator.IsInvisible()))
				{
					element.timeStart = Time.timeSinceLevelLoad;
					element.duration = 0f;
				}
			}
		}

		Gladiator glad = null;

		foreach (GameObject item in GameObject.FindGameObjectsWithTag("Gladiator"))
		{
			glad = item.GetComponent<Gladiator>();

			if (glad == null || glad.IsInvisible())
				continue;
			
			Vector3 screenPoint = Camera.main.WorldToViewportPoint(item.transform.position);

			// Only gladiators between 5% and 95% of the viewport on both axes count. They are
			// renewed for 0.1 seconds every frame, so a marker lapses about 0.1 seconds after its
			// gladiator leaves that area.
			if (screenPoint.x >= 0.05f && screenPoint.x <= 0.95f && screenPoint.y >= 0.05f && screenPoint.y <= 0.95f)
			{
				NotifyGladiator(glad, 0.1f, true);
			}
		}

		if (PlayerData.LOCAL_PLAYERDATA != null && PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null)
		{
			Gladiator gladController = PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>();

			// The arrow follows the local aim with a 180 degree offset, and its tint is the team
			// color at 0.9 alpha.
			direction.rectTransform.rotation = Tools.GetQuaternion2DFromDirection(gladController.PlayerData.CurrentAim, 180f);
			GladiatorAvatarColorEnum col = (GladiatorAvatarColorEnum)gladController.spriteManager.color;
			direction.color = col.GetTeamColor(0.9f);
		}
	}

	public void Clean()
	{
		// Clean walks the child objects rather than the list, so it reaches every RadarElement
		// under this radar.
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			RadarElement element = transform.GetChild(i).GetComponent<RadarElement>();
			if (element == null)
				continue;

			element.timeStart = Time.timeSinceLevelLoad;
			element.duration = 0f;
		}
	}

}
