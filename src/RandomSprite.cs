using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RandomSprite : MonoBehaviour {
    public Sprite[] sprites;

    // Use this for initialization
    void Start () {
        // The integer Random.Range excludes its upper bound, so every index is reachable.
        GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
