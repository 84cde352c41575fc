/*
 * Builds an avatar model from a GladiatorAvatarEnum and applies its tilesets to the body-part
 * components of a GladiatorSpriteManager. UpdateSpriteTileset calls GetAvatar with the manager's
 * color. For each part it sets a tileset path under "Sprites/Avatar/", or an empty string when the
 * avatar gives no name. It also sets the Canvas sorting order where a Canvas exists. Layered
 * clothing parts are also shown or hidden and pushed along z by their ZPos.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GladiatorAvatarEnum_Extension
{
	/// <summary>
	/// shadowMask adds 10 to every Canvas sortingOrder, lifting all parts above their normal band.
	/// </summary>
	public static void UpdateSpriteTileset(this GladiatorAvatarEnum gladiatorAvatarEnum, GladiatorSpriteManager spriteManager, bool shadowMask = false)
	{
		IGladiatorAvatar avatar = null;

		avatar = gladiatorAvatarEnum.GetAvatar(spriteManager.color);
		// RANDOM and unlisted values give no avatar, so the manager is left unchanged.
		if(avatar == null)
		{
			return;
		}

		// Each tileset name is read through .Length without a null test, so the avatar must
		// provide non-null strings; an empty name yields an empty tileset.
		spriteManager.tete.tileset = avatar.TeteTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.TeteTileset;
		if(spriteManager.tete.GetComponent<Canvas>() != null) spriteManager.tete.GetComponent<Canvas>().sortingOrder = 10 + (shadowMask ? 10 : 0);
		spriteManager.firetete.tileset = avatar.TeteTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.TeteTileset;
		if(spriteManager.firetete.GetComponent<Canvas>() != null) spriteManager.firetete.GetComponent<Canvas>().sortingOrder = 10 + (shadowMask ? 10 : 0);
		
		// bras is optional and is skipped when the manager has none; the other parts are used
		// directly.
		if(spriteManager.bras != null)
		{
			spriteManager.bras.tileset = avatar.BrasTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.BrasTileset;
			if(spriteManager.bras.GetComponent<Canvas>() != null) spriteManager.bras.GetComponent<Canvas>().sortingOrder = 10 + (shadowMask ? 10 : 0);
		}
		
		spriteManager.torse.tileset = avatar.TorseTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.TorseTileset;
		if(spriteManager.torse.GetComponent<Canvas>() != null) spriteManager.torse.GetComponent<Canvas>().sortingOrder = 10 + (shadowMask ? 10 : 0);

		// The clothing layers from here on are hidden through both Renderer and any UI Image when
		// they have no tileset, unlike head, arm and torso.
		spriteManager.epaule.tileset = avatar.EpauleTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.EpauleTileset;
		spriteManager.epaule.Renderer.enabled = avatar.EpauleTileset.Length > 0;
		if(spriteManager.epaule.GetComponent<Image>()!=null) 
			spriteManager.epaule.GetComponent<Image>().enabled= avatar.EpauleTileset.Length > 0;
		// Each layer's z comes from -0.0001 × ZPos, and its sortingOrder is 10 + ZPos, plus 10
		// with shadowMask. EpauleZPos 3 with shadowMask gives a z of -0.0003 and an order of 23.
		spriteManager.epaule.transform.localPosition = spriteManager.epaule.transform.localPosition.Duplicate(-0.0001f*avatar.EpauleZPos);
		if(spriteManager.epaule.GetComponent<Canvas>() != null) spriteManager.epaule.GetComponent<Canvas>().sortingOrder = 10 + avatar.EpauleZPos + (shadowMask ? 10 : 0);
		
		spriteManager.tshirt.tileset = avatar.TShirtTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.TShirtTileset;
		spriteManager.tshirt.Renderer.enabled = avatar.TShirtTileset.Length > 0;
		if(spriteManager.tshirt.GetComponent<Image>()!=null) 
		spriteManager.tshirt.GetComponent<Image>().enabled= avatar.TShirtTileset.Length > 0;
		spriteManager.tshirt.transform.localPosition = spriteManager.tshirt.transform.localPosition.Duplicate(-0.0001f*avatar.TShirtZPos);
		if(spriteManager.tshirt.GetComponent<Canvas>() != null) spriteManager.tshirt.GetComponent<Canvas>().sortingOrder = 10 + avatar.TShirtZPos + (shadowMask ? 10 : 0);
		
		spriteManager.chemise.tileset = avatar.ChemiseTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.ChemiseTileset;
		spriteManager.chemise.Renderer.enabled = avatar.ChemiseTileset.Length > 0;
		if(spriteManager.chemise.GetComponent<Image>()!=null) 
			spriteManager.chemise.GetComponent<Image>().enabled= avatar.ChemiseTileset.Length > 0;
		spriteManager.chemise.transform.localPosition = spriteManager.chemise.transform.localPosition.Duplicate(-0.0001f*avatar.ChemiseZPos);
		if(spriteManager.chemise.GetComponent<Canvas>() != null) spriteManager.chemise.GetComponent<Canvas>().sortingOrder = 10 + avatar.ChemiseZPos + (shadowMask ? 10 : 0);

		spriteManager.bandana.tileset = avatar.BandanaTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.BandanaTileset;
		spriteManager.bandana.Renderer.enabled = avatar.BandanaTileset.Length > 0;
		
		if(spriteManager.bandana.GetComponent<Image>()!=null) 
			spriteManager.bandana.GetComponent<Image>().enabled= avatar.BandanaTileset.Length > 0;
		spriteManager.bandana.transform.localPosition = spriteManager.bandana.transform.localPosition.Duplicate(-0.0001f*avatar.BandanaZPos);
		if(spriteManager.bandana.GetComponent<Canvas>() != null) spriteManager.bandana.GetComponent<Canvas>().sortingOrder = 10 + avatar.BandanaZPos + (shadowMask ? 10 : 0);

		spriteManager.pantalon.tileset = avatar.PantalonTileset.Length <= 0 ? string.Empty : "Sprites/Avatar/" + avatar.PantalonTileset;
		spriteManager.pantalon.Renderer.enabled = avatar.PantalonTileset.Length > 0;
		if(spriteManager.pantalon.GetComponent<Image>()!=null) 
			spriteManager.pantalon.GetComponent<Image>().enabled= avatar.PantalonTileset.Length > 0;
		spriteManager.pantalon.transform.localPosition = spriteManager.pantalon.transform.localPosition.Duplicate(-0.0001f*avatar.PantalonZPos);
		if(spriteManager.pantalon.GetComponent<Canvas>() != null) spriteManager.pantalon.GetComponent<Canvas>().sortingOrder = 10 + avatar.PantalonZPos + (shadowMask ? 10 : 0);
	}

	/// <summary>
	/// Each call creates a new avatar object for the given color id; RANDOM and unlisted values
	/// return null.
	/// </summary>
	public static IGladiatorAvatar GetAvatar(this GladiatorAvatarEnum gladiatorAvatarEnum, int idColor)
	{
		switch(gladiatorAvatarEnum)
		{
			case GladiatorAvatarEnum.RANDOM: return null;
			case GladiatorAvatarEnum.ROLLO: return new GladiatorAvatar_Rollo(idColor);
			case GladiatorAvatarEnum.PUCK: return new GladiatorAvatar_Puck(idColor);
			case GladiatorAvatarEnum.CHARLYKEN: return new GladiatorAvatar_Charlyken(idColor);
			case GladiatorAvatarEnum.COPPER: return new GladiatorAvatar_Copper(idColor);
			case GladiatorAvatarEnum.DUCKBILLED: return new GladiatorAvatar_Duckbilled(idColor);
			case GladiatorAvatarEnum.KAIKUROGO: return new GladiatorAvatar_Kaikurogo(idColor);

			default: return null;
		}
	}
}
