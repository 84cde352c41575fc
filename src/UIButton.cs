/*
 * Enlarges a UI element by 15% while highlighted and plays the menu hover sound only when
 * highlighting starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour {

	private static readonly float scale = 1.15f;

	private void Start () {
	}
	
	private void Update () {
	}

	public void Highlight(bool activate) {
		// Only x and y grow; z stays 1.
		GetComponent<RectTransform>().localScale = new Vector3(activate ? scale : 1.0f, activate ? scale : 1.0f, 1.0f);

		if (activate == true) {
			SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.OVER);
		}
	}
}
