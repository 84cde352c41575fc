/*
 * Makes a text mesh rise at speed units per second for delay seconds, fades its alpha linearly
 * over the last half second, and then destroys it.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour {

    public float delay = 2.0f;
    public float speed = 0.50f;
               
    private float disapearDelay = 0.5f;
               
    GameTimer timer;
    TextMesh mesh;


	void Start () {
        timer = new GameTimer(delay, true);
        mesh = GetComponent<TextMesh>();
	}
	
	void Update () {
        if (timer.IsDone()) {
            Destroy(gameObject);
            return;
        }
        transform.position = transform.position.Duplicate() + Vector3.up * Time.deltaTime * speed;

        float timeleft = timer.GetTimeleft();
        if (timeleft < disapearDelay) {
            // With 0.25 s left, alpha is 0.5.
            float rate = timeleft / disapearDelay;
            mesh.color = new Color(mesh.color.r, mesh.color.g, mesh.color.b, rate);
        }
	}
}
