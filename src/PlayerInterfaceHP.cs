/*
 * Shows the local gladiator's health as a filled image. At 0.1 or less it switches to a full white
 * sprite. It also blinks the image using the blink period from freqs that matches the current
 * health band.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInterfaceHP : MonoBehaviour {

	public float[] freqs;

	public Sprite white;
	private Sprite current;

	void Start () {
		// The sprite set on the image at start is kept, so it can be put back after the white
		// sprite has been shown.
		current = GetComponent<Image>().sprite;
	}

	void Update () {

		if (PlayerData.LOCAL_PLAYERDATA == null)
			return;
		
		Gladiator gladiator = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null) ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null;

		Image image = GetComponent<Image>();

		if (GameState.INSTANCE.State != GameStateEnum.PLAYING || PlayerData.LOCAL_PLAYERDATA.PlayerMode != PlayerMode.PLAYING || gladiator == null) {
			return;
		}

		if (gladiator.currentPourcHP <= 0.1f) {
			image.sprite = white;
			image.fillAmount = 1f;
		} else {
			image.sprite = current;
			image.fillAmount = gladiator.currentPourcHP / 100f;
		}

		// With 4 frequencies each band is 25 percent; 30 percent health gives index 4 - 2 = 2.
		float floor = 100f / freqs.Length;
		int index = freqs.Length - Mathf.CeilToInt(gladiator.currentPourcHP / floor);
		
		float transparency = 1f;
		
		// At zero health CeilToInt gives 0, so the index equals freqs.Length and the last period
		// is used.
		if (index >= freqs.Length)
		{
			transparency = (int)(Time.time / freqs[freqs.Length - 1]) % 2 != 0 ? 0.5f : 1f;
		}
		else if (freqs[index] > 0f)
		{
			// Alpha changes each period: when the count of whole elapsed periods is odd it is 0.5,
			// so a period of 0.5 toggles every half second. A band whose entry is zero or negative
			// stays steady.
			transparency = (int)(Time.time / freqs[index]) % 2 != 0 ? 0.5f : 1f;
		}
		
		image.color = new Color(image.color.r, image.color.g, image.color.b, transparency);
	}
}
