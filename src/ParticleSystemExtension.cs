using UnityEngine;

/// <summary>
/// Système de partiules avec autodestruction au stop.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemExtension : MonoBehaviour
{
    /// <summary>
    /// When false the object stays after its particles stop, so it can be played again.
    /// </summary>
    public bool DestroyWhenFinish = true;

    public ParticleSystem System { get; private set; }

	// Use this for initialization
	void Start ()
    {
        System = GetComponent<ParticleSystem>();
	}

    // Update is called once per frame
    void Update()
    {
        // Checked each frame after Start; a system that is not playing on its first frame is
        // destroyed immediately.
        if (System.isPlaying == false && DestroyWhenFinish == true)
        {
            Destroy(gameObject);
        }
    }
}
