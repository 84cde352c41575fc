/*
 * Forwards an integer menu sound code to SoundsData.INSTANCE as a SoundsMenu_Enum, and does
 * nothing when no instance exists.
 */
using UnityEngine;

public class SoundsDataProxy : MonoBehaviour {

	void Start () {
	}

    void Update() { }

    #region Wrapped methods
    public void PlayMenuSound(int code)
    {
        if(SoundsData.INSTANCE != null)
            SoundsData.INSTANCE.PlayMenuSound((SoundsMenu_Enum)code);
    }
    #endregion
}
