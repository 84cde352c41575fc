/*
 * Swaps an arm sprite between a two-handed and a one-handed pose and moves the shootOut child to
 * match.
 */
using UnityEngine;

public class GestionBras : MonoBehaviour {

	public Sprite spriteDeuxMains;
	public Sprite spriteUneMain;
	public GameObject shootOut;

	public Vector3 positionDeuxMains;
	public Vector3 positionUneMain;

	/// <summary>
	/// Starts true to match the two-handed sprite that Start sets.
	/// </summary>
	private bool memoIsDeuxMains = true;
	
	// Use this for initialization
	void Start () {
		this.GetComponent<SpriteRenderer>().sprite = this.spriteDeuxMains;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ChangeMains(bool isDeuxMains){
		// Nothing is done when the pose is unchanged, so repeated calls cost only a comparison.
		if(isDeuxMains == this.memoIsDeuxMains) return;
		this.memoIsDeuxMains = isDeuxMains;

		this.GetComponent<SpriteRenderer>().sprite = isDeuxMains ? this.spriteDeuxMains : this.spriteUneMain;
		this.shootOut.transform.localPosition = isDeuxMains ? this.positionDeuxMains : this.positionUneMain;
	}
}
