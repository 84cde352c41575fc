/*
 * Scrolls this UI image downward every frame. When it nears the bottom, it fades to black, jumps
 * to a random spot near the top and fades back to white. Start runs a first, slower transition
 * with delay factor 4, and Update runs later ones with factor 1. The onTransition flag is shared
 * by Update and Transition, and it keeps a second transition from starting while one is still
 * running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundMovement : MonoBehaviour {

	private bool onTransition;

	public float movementSpeed = 60f;
	public float transitionSpeed = 2;

	public float screenWidthReference = 800f;
	public float screenHeightReference = 600f;

	void Start () {
		// The height is scaled once here, so the default 600 becomes 900. Both the bottom
		// threshold in Update and the top start in ResetPosition use this scaled value.
		screenHeightReference *= 1.5f;
		StartCoroutine(Transition(4f));
	}
	
	void Update () {
		var rectTranform = GetComponent<RectTransform>();

		rectTranform.anchoredPosition = new Vector2(rectTranform.anchoredPosition.x, rectTranform.anchoredPosition.y - (Time.deltaTime * movementSpeed));
		
		// With the defaults the trigger point is -900 + 60 * 1.1 = -834.
		if (rectTranform.anchoredPosition.y <= -screenHeightReference + movementSpeed * 1.1f && !onTransition)
		{
			StartCoroutine(Transition(1f));
			onTransition = true;
		}
	}

	IEnumerator Transition(float loadDelay)
	{
		onTransition = true;
		var img = GetComponent<Image>();

		while (img.color.r > 0.01f)
		{
			// loadDelay divides the fade rate. With transitionSpeed 2 and loadDelay 4, each
			// channel drops 0.5 per second, so reaching black takes about 2 seconds. With
			// loadDelay 1 it takes about 0.5 seconds.
			img.color = new Color(img.color.r - (Time.deltaTime * transitionSpeed / loadDelay), img.color.g - (Time.deltaTime * transitionSpeed / loadDelay), img.color.b - (Time.deltaTime * transitionSpeed / loadDelay));
			yield return new WaitForEndOfFrame();
		}

		img.color = new Color(0f, 0f, 0f);
		yield return new WaitForEndOfFrame();
		// The jump happens only once the image is fully black, so the move is not seen.
		ResetPosition();

		while (img.color.r < 0.99f)
		{
			img.color = new Color(img.color.r + (Time.deltaTime * transitionSpeed / loadDelay), img.color.g + (Time.deltaTime * transitionSpeed / loadDelay), img.color.b + (Time.deltaTime * transitionSpeed / loadDelay));
			yield return new WaitForEndOfFrame();
		}

		img.color = new Color(1f, 1f, 1f);
		onTransition = false;
	}

	void ResetPosition()
	{
		var rectTranform = GetComponent<RectTransform>();

		// x falls anywhere within plus or minus screenWidthReference. y falls between 90% and 100%
		// of the scaled height, which is 810 to 900 with the defaults.
		rectTranform.anchoredPosition = new Vector2(
			UnityEngine.Random.Range(-screenWidthReference, screenWidthReference),
			screenHeightReference - UnityEngine.Random.Range(0f, (screenHeightReference / 10f))
		);	
	}
}
