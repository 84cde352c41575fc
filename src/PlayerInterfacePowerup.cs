/*
 * Shows the ultimate slot or the regular power-up slot for the local gladiator, depending on
 * isUltimateType. It looks up the icon of the power-up data whose type matches the held id and
 * fills by the remaining time. All three images are hidden when no icon is found.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class PlayerInterfacePowerup : MonoBehaviour {

	public bool isUltimateType = false;

	public Image background;
	public Image fill;
	public Image icon;

	void Start () {
	}
	
	void Update () {

		if (PlayerData.LOCAL_PLAYERDATA == null)
			return;

		Gladiator gladiator = (PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null) ? PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>() : null;

		if (GameState.INSTANCE.State != GameStateEnum.PLAYING || PlayerData.LOCAL_PLAYERDATA.PlayerMode != PlayerMode.PLAYING || gladiator == null) {
			return;
		}

		Sprite spr = null;
		float time = 0f;

		// An id of zero or less counts as nothing held, so spr stays null.
		if (isUltimateType && gladiator.currentUltimateId > 0)
		{
			spr = GameData.SINGLETON.powerupGameDatas.Where(p => (int)p.powerType == gladiator.currentUltimateId).FirstOrDefault().icon;
			time = gladiator.currentUltimateTime;
		}
		else if (!isUltimateType && gladiator.currentPowerupId > 0)
		{
			spr = GameData.SINGLETON.powerupGameDatas.Where(p => (int)p.powerType == gladiator.currentPowerupId).FirstOrDefault().icon;
			time = gladiator.currentPowerupTime;
		}

		background.enabled = (spr != null);
		fill.enabled = (spr != null);
		icon.enabled = (spr != null);

		if (spr != null)
		{
			// The remaining time goes straight into fillAmount, so it is read as a fraction.
			fill.fillAmount = time;
			icon.sprite = spr;

			// At 0.1 or less the icon alpha switches between 0.75 and 0.375 every 0.15 seconds.
			if (time <= 0.1f)
				icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, (int)(Time.timeSinceLevelLoad / 0.15f) % 2 != 0 ? 0.375f : 0.75f);
			else
				icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0.75f);
		}
	}
}
