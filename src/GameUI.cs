using UnityEngine;

public class GameUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Ignored when there is no local player.
    /// </summary>
    public void SelectSkill(int choice)
    {
        if (PlayerData.LOCAL_PLAYERDATA == null)
            return;

        PlayerData.LOCAL_PLAYERDATA.GetComponent<PlayerNetwork>().TakeSkill(choice);
    }
}
