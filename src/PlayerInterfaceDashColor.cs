/*
 * Chooses a world-space sprite for a gladiator from its color and dash count. It hides the sprite
 * from players on other teams while that gladiator is invisible. Setting CurrentDash to a new
 * value clears the sprite, so the next Update looks it up again.
 */
using UnityEngine;

public class PlayerInterfaceDashColor : MonoBehaviour {

	public Gladiator gladiator;
	public int[] spriteIdBase;

	private int _currentDash = 0;

	public int CurrentDash
	{
		get
		{
			return _currentDash;
		}

		set
		{
			if (_currentDash == value)
				return;

			if (render != null)
				render.sprite = null;
			_currentDash = value;
		}
	}

	private SpriteRenderer render
	{
		get;
		set;
	}

	public int spriteIdDecal = 10;

	void Start () {
		render = GetComponent<SpriteRenderer>();
		render.sprite = null;
	}

	void Update () {
		
		// Only alpha is changed here, so teammates still see the sprite.
		if (gladiator.IsInvisible() && (PlayerData.LOCAL_PLAYERDATA.playerTeam != gladiator.PlayerData.playerTeam))
		{
			render.color = new Color(render.color.r, render.color.g, render.color.b, 0);
			return;
		}
		
		if (render.sprite == null && C_GameManager.loadedUISprites != null)
		{
			int index = gladiator.spriteManager.color - 1;
			// Only the local player's own gladiator uses the live dash count; all others use entry
			// 2. For example, color 2, count 1 and spriteIdBase[1] = 5 give id 5 + 1 * 10 = 15.
			int dashCount = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator == gladiator.gameObject) ? gladiator.clientCurrentDashCount : 2;

			int spriteId = spriteIdBase[dashCount] + index * spriteIdDecal;
			Sprite result = System.Array.Find<Sprite>(C_GameManager.loadedUISprites, (Sprite item) =>
			{
				return item.name.Replace(item.texture.name + "_", string.Empty).Equals(spriteId.ToString());
			});
			render.sprite = result;
			// The sprite is faint at 0.25 when no dash is left and 0.75 otherwise.
			render.color = new Color(render.color.r, render.color.g, render.color.b, (dashCount != 0) ? 0.75f : 0.25f);
		}
	}

}
