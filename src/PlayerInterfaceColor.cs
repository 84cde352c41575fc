/*
 * Puts the local gladiator's color-specific sprite on this UI image while the game and the player
 * are both in playing mode. Otherwise it clears the sprite, so the lookup runs again when play
 * resumes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInterfaceColor : MonoBehaviour {

	public int spriteIdBase = 0;
	public int spriteIdDecal = 10;

	private Image ImageUI
	{
		get;
		set;
	}

	void Start () {
		ImageUI = GetComponent<Image>();
		ImageUI.sprite = null;
	}

	void Update () {
		if (PlayerData.LOCAL_PLAYERDATA == null)
			return;

		Gladiator gladiator = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null) ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null;

		if (GameState.INSTANCE.State != GameStateEnum.PLAYING || PlayerData.LOCAL_PLAYERDATA.PlayerMode != PlayerMode.PLAYING || gladiator == null) {
			ImageUI.sprite = null;
			return;
		}

		// The lookup runs only while the sprite is empty. The gladiator color is reduced by one,
		// so color 3 with base 0 and step 10 gives id 20.
		if (ImageUI.sprite == null && C_GameManager.loadedUISprites != null) {
			int index = gladiator.spriteManager.color - 1;

			int spriteId = spriteIdBase + index * spriteIdDecal;
			Sprite result = Array.Find<Sprite>(C_GameManager.loadedUISprites, (Sprite item) =>
			{
				// Each sprite name has its texture name plus an underscore removed, and the rest
				// is compared with the id as text. If nothing matches, Array.Find yields null, so
				// the sprite stays empty and the search repeats next frame.
				return item.name.Replace(item.texture.name + "_", string.Empty).Equals(spriteId.ToString());
			});
			ImageUI.sprite = result;
		}
	}

}
