/*
 * Destroys its GameObject once a GameTimer built from delay is done; a delay of -1 or less starts
 * no timer, leaving only Destroy().
 */
using UnityEngine;

public class DestroyAuto : MonoBehaviour {

	public float delay = -1;

	private GameTimer timer;

    void Start()
    {
        if (delay > -1)
        {
			timer = new GameTimer(delay, true);
		}
    }

	// Update is called once per frame
	void Update () {
		if (timer != null && timer.IsDone()){
			Destroy(gameObject);
		}
	}
	
	public void Destroy()
    {
		Destroy(gameObject);
	}
}
