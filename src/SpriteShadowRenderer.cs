using UnityEngine;

/// <summary>
/// Draws a dark, translucent copy of this object's sprite slightly below it as a drop shadow.
/// </summary>
public class SpriteShadowRenderer : MonoBehaviour
{
    private SpriteRenderer shadowSR;
    private SpriteRenderer currentSR;
    
	// Use this for initialization
	void Start ()
	{
        GameObject shadow = new GameObject("Shadow");
        shadow.transform.parent = this.transform;
        // Shifted down by 3/64 of a unit and pushed back slightly in z so it sits behind the
        // sprite.
        shadow.transform.localPosition = new Vector3(0.0f, -3.0f / 64.0f, 0.001f);
        shadowSR = shadow.AddComponent<SpriteRenderer>();
        // Black at alpha 64/256, i.e. 25% opacity.
        shadowSR.color = new Color(0, 0, 0, 64.0f / 256.0f);
        
        currentSR = this.GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    // Appelé à la fin de l'update
    void LateUpdate()
    {
        // Copied in LateUpdate so sprite changes made during Update, such as animation frames, are
        // picked up in the same frame.
        shadowSR.sprite = currentSR.sprite;
    }
}
