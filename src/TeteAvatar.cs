/*
 * Copies the current sprite from the local gladiator's tete sprite renderer into this UI image
 * every frame. When there is no local gladiator, the image is made fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeteAvatar : MonoBehaviour {

	void Start()
	{
	
	}

	void Update()
	{
		if (PlayerData.LOCAL_PLAYERDATA == null || PlayerData.LOCAL_PLAYERDATA.CurrentGladiator == null)
		{
			GetComponent<Image>().color = new Color(1, 1, 1, 0);
			return;
		}
		
		SpriteTileset tete = PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>().spriteManager.tete;

		GetComponent<Image>().sprite = tete.GetComponent<SpriteRenderer>().sprite;
		GetComponent<Image>().color = new Color(1, 1, 1, 1);
	}
}
