using UnityEngine;

public class GladiatorSpriteRotation : MonoBehaviour
{
    public GladiatorSpriteManager spriteManager;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Called by animation events to mirror the sprite to the right side; SetNoRotation restores
    /// the left.
    /// </summary>
    public void SetMiroirRotation()
    {
        spriteManager.Rotate(true);
    }

    public void SetNoRotation()
    {
        spriteManager.Rotate(false);
    }

}
