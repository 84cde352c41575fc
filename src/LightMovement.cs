/*
 * Pulses a light's intensity: a phase value moves between 0 and 1 at speedRatio per second,
 * bouncing at each end, and a smoothstep of it blends between the floored minimum and the initial
 * intensity.
 */
using UnityEngine;

public class LightMovement : MonoBehaviour {
    public Light lightComp;
    public float speedRatio = 1f;

    public float variation = 1f;

    private bool lightConfiguration = false;
    private float maxIntensity;
    private float currentT = 0f;
    private bool incrementT = true;

    void Start() {
        if (lightComp == null) {
            this.lightComp = this.GetComponent<Light>();
        }
    }

    void Update() {
        // Setup runs on the first Update, taking the current intensity as the maximum and
        // randomizing phase and direction so separate instances start out of step.
        if (this.lightConfiguration == false) {
            this.lightConfiguration = true;
            this.maxIntensity = this.lightComp.intensity;
            this.currentT = Random.Range(0f, 1f);
            this.incrementT = Random.Range(0, 2) == 0;
        }

        this.currentT += Time.deltaTime * this.speedRatio * (this.incrementT ? 1 : -1);
        if (this.currentT >= 1f) {
            this.currentT = 1f;
            this.incrementT = false;
        }
        else if (this.currentT <= 0f) {
            this.currentT = 0f;
            this.incrementT = true;
        }

        // With intensity 1.5 and variation 1 the light swings between 0.5 and 1.5; the floor at 0
        // keeps the minimum non-negative.
        float min = Mathf.Max(0f, maxIntensity - this.variation);
        this.lightComp.intensity = Mathf.Lerp(min, this.maxIntensity, Mathf.SmoothStep(0f, 1f, this.currentT));
    }
}
