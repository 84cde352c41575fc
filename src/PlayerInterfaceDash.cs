/*
 * Draws the local gladiator's dash charges every frame while playing. It first activates the one
 * child layout that matches the maximum dash count. Then, for each slot in that layout, it sets
 * how full the "On" image is from the current count and the reload time. When a slot is not
 * available, it plays a one-time pop-out animation on that slot's "Effect" image, run by a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerInterfaceDash : MonoBehaviour {

	/// <summary>
	/// Slots inside a layout are named with this prefix followed by a 1-based number, for example
	/// Dash1 and Dash2.
	/// </summary>
	public string elementBaseName = "Dash";

	void Start () {
	}
	
	void Update () {

		if (PlayerData.LOCAL_PLAYERDATA == null)
			return;
		
		Gladiator gladiator = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null) ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null;

		if (GameState.INSTANCE.State != GameStateEnum.PLAYING || PlayerData.LOCAL_PLAYERDATA.PlayerMode != PlayerMode.PLAYING || gladiator == null) {
			return;
		}

		var max = gladiator.clientMaxDashCount;
		var current = gladiator.clientCurrentDashCount;
		var remainingTime = gladiator.clientDashReloadTime;

		// SWITCH PARTIE RENDU DES BONNES SPRITES

		Transform activeT = null;

		for (int i = 0; i < transform.childCount; i++)
		{
			// Child i is the layout for a maximum of i + 2 charges, so child 0 holds two slots and
			// child 1 holds three.
			if (i + 2 == max)
			{
				transform.GetChild(i).gameObject.SetActive(true);
				activeT = transform.GetChild(i);
			}
			else
				transform.GetChild(i).gameObject.SetActive(false);
		}

		// RENDU DES CTYS

		for (int i = 1; i <= max; i++)
		{
			string eleName = elementBaseName + i;
			GameObject element = activeT.FindChild(eleName).gameObject;
			var on = element.transform.FindChild("On").GetComponent<Image>();
			var fx = element.transform.FindChild("Effect").GetComponent<Image>();

			// FILL AMOUNT ON
			on.fillAmount = (current >= i) ? 1f : (current + 1 == i) ? remainingTime : 0f;
			// With current 1 and max 3, slot 1 is full, slot 2 shows the reload progress and slot
			// 3 is empty. Any slot that is not full is drawn at 0.35 alpha.
			on.color = new Color(1f, 1f, 1f, (on.fillAmount <= 0.99f) ? 0.35f : 1f);

			// A filled slot resets the effect scale to 1. An empty slot starts a pop-out only
			// while the scale is at most 1.01, and the pop-out leaves it at 4, so it plays once
			// until the charge comes back.
			if (current >= i)
				fx.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
			else if (IsImgAccessible(fx))
				StartCoroutine(imgPopOut(fx, 0.25f));
		}
	}

	bool IsImgAccessible(Image img)
	{
		return (img.GetComponent<RectTransform>().localScale.x <= 1.01f);
	}

	IEnumerator imgPopOut(Image img, float delay)
	{
		float t = 0f;
		float alpha = 0.95f;
		img.enabled = true;

		while (alpha > 0f)
		{
			t += Time.deltaTime / delay;

			// Both curves use smoothstep over t, which reaches 1 after delay seconds. Alpha goes
			// from 0.95 to 0, and the scale grows from 1.1 to 4.
			alpha = Mathf.Lerp(0.95f, 0f, Mathf.SmoothStep(0f, 1f, t));
			float size = Mathf.Lerp(0.1f, 3f, Mathf.SmoothStep(0f, 1f, t));

			img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
			img.GetComponent<RectTransform>().localScale = new Vector3(1f + size, 1f + size, 1f);

			yield return new WaitForEndOfFrame();
		}

		img.color = new Color(img.color.r, img.color.g, img.color.b, 0f);
		img.enabled = false;
	}

}
