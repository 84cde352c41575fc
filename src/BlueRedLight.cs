/*
 * Pulses a red and a blue light in opposite phase: one value swings between 0 and 1, red follows
 * its smoothstep and blue the smoothstep of its mirror, each scaled to the intensity the light had
 * on the first Update.
 */
using System;
using UnityEngine;

public class BlueRedLight : MonoBehaviour
{
	public Light red;

	public Light blue;

	public float speedRatio = 2f;

	private bool lightConfiguration;

	private float redMaxIntensity;

	private float blueMaxIntensity;

	private float currentT;

	private bool incrementT = true;

	private void Start()
	{
	}

	private void Update()
	{
		if (!this.lightConfiguration)
		{
			this.lightConfiguration = true;
			this.redMaxIntensity = this.red.intensity;
			this.blueMaxIntensity = this.blue.intensity;
			// Random start point and direction, so each instance begins at its own phase.
			this.currentT = UnityEngine.Random.Range(0f, 1f);
			this.incrementT = (UnityEngine.Random.Range(0, 2) == 0);
		}
		this.currentT += Time.deltaTime * this.speedRatio * ((!this.incrementT) ? -1 : 1);
		if (this.currentT >= 1f)
		{
			this.currentT = 1f;
			this.incrementT = false;
		}
		else if (this.currentT <= 0f)
		{
			this.currentT = 0f;
			this.incrementT = true;
		}
		this.red.intensity = Mathf.Lerp(0f, this.redMaxIntensity, Mathf.SmoothStep(0f, 1f, this.currentT));
		this.blue.intensity = Mathf.Lerp(0f, this.blueMaxIntensity, Mathf.SmoothStep(0f, 1f, 1f - this.currentT));
	}
}
