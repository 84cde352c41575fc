/*
 * Shows a single digit from 0 to 9 in the local gladiator's color. A coroutine fills sprites once
 * with one sprite per digit. It takes them from a tileset loaded from Resources when one is named,
 * and from the shared UI sprites otherwise. Update then shows sprites[CurrentDigit]. Changing
 * CurrentDigit clears and hides the image, so the next Update picks up the new digit.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInterfaceNumberColor : MonoBehaviour {

	public int[] spriteIdBaseByDigit;
	public int _currentDigit = 0;
	
	public Sprite[] loadedSprites;
	public Sprite[] sprites;
	
	public int spriteIdDecal = 10;
	public string tileset = string.Empty;

	public int CurrentDigit
	{
		get
		{
			return _currentDigit;
		}

		set
		{
			if (_currentDigit == value)
				return;

			if (ImageUI != null)
			{
				ImageUI.sprite = null;
				ImageUI.enabled = false;
			}
			_currentDigit = value;
		}
	}

	private Image ImageUI
	{
		get;
		set;
	}

	void Start () {
		ImageUI = GetComponent<Image>();
		ImageUI.sprite = null;
		ImageUI.enabled = false;
	}

	IEnumerator LoadSprites(Gladiator gladiator)
	{
		if (tileset != string.Empty)
		{
			loadedSprites = Resources.LoadAll<Sprite>(tileset);
			// The loaded tileset is used only after this end-of-frame wait.
			yield return new WaitForEndOfFrame();
		}

		// The array is allocated before the search, so Update stops starting new loads. Until an
		// entry is filled it is null, and that digit shows nothing.
		sprites = new Sprite[spriteIdBaseByDigit.Length];

		int colorId = gladiator.spriteManager.color - 1;

		for (int i = 0; i < spriteIdBaseByDigit.Length; i++)
		{
			// For example, base 3 with color 2 and step 10 gives id 3 + 1 * 10 = 13.
			var spriteId = spriteIdBaseByDigit[i] + colorId * spriteIdDecal;

			sprites[i] = Array.Find<Sprite>(tileset == string.Empty ? C_GameManager.loadedUISprites : loadedSprites, (Sprite item) =>
			{
				return item.name.Replace(item.texture.name + "_", string.Empty).Equals(spriteId.ToString());
			});

			// One digit is resolved per frame, so ten digits take about ten frames.
			yield return new WaitForEndOfFrame();
		}

		GC.Collect();
	}

	void Update () {

		if (PlayerData.LOCAL_PLAYERDATA == null)
			return;
		
		Gladiator gladiator = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null) ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null;

		if (GameState.INSTANCE.State != GameStateEnum.PLAYING || PlayerData.LOCAL_PLAYERDATA.PlayerMode != PlayerMode.PLAYING || gladiator == null) {
			ImageUI.sprite = null;
			ImageUI.enabled = false;
			return;
		}

		if (CurrentDigit < 0 || CurrentDigit > 9)
		{
			ImageUI.sprite = null;
			ImageUI.enabled = false;
			return;
		}

		// Loading starts only if no sprites exist yet and a source is available: either a named
		// tileset or the shared UI sprites.
		if ((sprites == null || sprites.Length == 0) && (tileset != string.Empty || C_GameManager.loadedUISprites != null))
		{
			StartCoroutine(LoadSprites(gladiator));
		}

		if (ImageUI.sprite == null && sprites != null && sprites.Length > CurrentDigit)
		{
			ImageUI.sprite = sprites[CurrentDigit];

			// The image is enabled only once a real sprite is found. A null entry leaves the
			// sprite empty, so the lookup repeats next frame.
			if (ImageUI.sprite != null)
				ImageUI.enabled = (ImageUI.sprite != null);
		}
	}
	
}
