/*
 * A tooltip-style panel that follows the mouse every frame, sitting below-left of the cursor and
 * flipping to the other side near the left or bottom edge. Its two texts are set directly or from
 * the local player lobby's weapon or specialization; Show toggles the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalDescription : MonoBehaviour
{
	private RectTransform rt;

	public Text title;
	public Text content;

	public int distanceFromMouse = 8;

	// Use this for initialization
	void Start ()
	{
		
		rt = this.GetComponent<RectTransform> ();
        
	}
	
	// Update is called once per frame
	void Update ()
	{

		float x, y;
		Vector2 position;

		// Mouse pixels are scaled into an 800x600 space, e.g. mouse x 1000 on a 1600-wide screen
		// gives 500.
		x = Input.mousePosition.x * (800f / Screen.width);
		y = Input.mousePosition.y * (600f / Screen.height);

		// With width 200 and distance 8, x 500 gives 292; a negative result moves the panel to x +
		// 8 instead.
		position.x = x - rt.rect.width - this.distanceFromMouse;
		position.y = y - rt.rect.height - this.distanceFromMouse;

		if (position.x < 0f)
			position.x = x + this.distanceFromMouse;

		if (position.y < 0f)
			position.y = y + this.distanceFromMouse;

		rt.anchoredPosition = new Vector2 (position.x, position.y);
	}

	public void SetPlayerLobbyTitleContent (int dataType)
	{

		PlayerLobby playerLobby = PlayerLobby.LOCAL_PLAYERLOBBY;

		// With no local lobby, the texts keep their previous values.
		if (playerLobby == null)
			return;

		string dataTitle = string.Empty;
		string dataContent = string.Empty;

		// Any other dataType leaves both texts empty.
		switch (dataType) {

		case (int)modalDataFlag.Weapon:
			dataTitle = ((WeaponEnum)playerLobby.idWeapon).GetName ();
			dataContent = ((WeaponEnum)playerLobby.idWeapon).GetDescription ();

			break;

		case (int)modalDataFlag.Specialization:
			dataTitle = ((SpecializationEnum)playerLobby.idSpecialization).GetName ();
			dataContent = ((SpecializationEnum)playerLobby.idSpecialization).GetDescription ();

			break;

		}

		this.title.text = dataTitle;
		this.content.text = dataContent;
		
	}

	public void SetTitle (string text)
	{
		title.text = text;
	}

	public void SetContent (string text)
	{
		content.text = text;
	}

	public void Show (bool show)
	{
		this.gameObject.SetActive (show);
	}

}
