/*
 * Shows a label that reappears and then fades whenever a watched value changes: the Text property
 * (dataType 0), the local player's weapon (3) or specialization (4). On a change it rewrites the
 * text and restarts the timer, then sets text and outline alpha from the time left.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayedDataText : MonoBehaviour {

	private GameTimer timer;
	private float delay = 1.0f;
	private float fadeDelay = 0.5f;

	public string Text { get; set; }
	public int dataType = 3;

	private int memoData = -1;
	
	private void Start () {
		this.timer = new GameTimer(this.delay, true);
		this.timer.IsDone();
	}

	private void Update () {
		int dataId = -1;

		switch(this.dataType) {
			case 0:												if (Text != null) dataId = Text.GetHashCode(); 															break;
			case 3:		if (PlayerLobby.LOCAL_PLAYERLOBBY != null		)			dataId = PlayerLobby.LOCAL_PLAYERLOBBY.idWeapon; 			break;
			case 4:		if (PlayerLobby.LOCAL_PLAYERLOBBY != null		)			dataId = PlayerLobby.LOCAL_PLAYERLOBBY.idSpecialization; 	break;
		}

		// -1 means nothing to read, so the old text stays; since memoData then records -1, the
		// same value showing up again counts as a change.
		if (this.memoData != dataId && dataId != -1) {
			string data = string.Empty;
			switch(this.dataType) {
				case 0:			data = Text; 															break;
				case 3:			data = WeaponEnum_Extension.GetName((WeaponEnum)dataId); 				break;
				case 4:			data = SpecializationEnum_Extension.GetName((SpecializationEnum)dataId); 		break;
			}

			this.timer.Reset();
			this.GetComponent<Text>().text = data;
		}

		this.memoData = dataId;

		Color	newColor = this.GetComponent<Text>().color;
		float	textAlpha = 1.0f;
		
		if (this.timer.GetTimeleft() > this.fadeDelay) {
			textAlpha = 1.0f;
		} else if (this.timer.IsDone() == false) {
			// Linear fade over the last fadeDelay seconds: 0.25 s left gives 0.25 / 0.5 = 0.5
			// alpha.
			textAlpha = this.timer.GetTimeleft() / this.fadeDelay;
		} else {
			textAlpha = 0.0f;
		}
		
		this.GetComponent<Text>().color = new Color(newColor.r, newColor.g, newColor.b, textAlpha);
		this.GetComponent<Outline>().effectColor = new Color(0, 0, 0, textAlpha / 2.0f);
	}
}
