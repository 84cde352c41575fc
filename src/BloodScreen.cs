/*
 * Flashes a red overlay at a given alpha and fades it out in a coroutine. Execute starts or
 * replaces the fade, and a weaker hit never interrupts a stronger flash that is still showing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BloodScreen : MonoBehaviour {

    public GameObject deadScreen;
    IEnumerator currentCoroutine;
    public float timePower = 0.25f;

	// Use this for initialization
	void Start () {
	}

    void Update() { }

    public void Clean() { 
        Image img = GetComponent<Image>();
        img.color = new Color(1, 0, 0, 0);
    }

    public void Execute(float power)
    {
        Image img = GetComponent<Image>();
        if (currentCoroutine != null)
        {
            if(img.color.a > power) {
                    return;
            }
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;
        }
        currentCoroutine = BloodingTheScreen(power);
        StartCoroutine(currentCoroutine);
    }

    IEnumerator BloodingTheScreen(float power)
    {
        Image img = GetComponent<Image>();
        img.color = new Color(1, 0, 0, power);
        yield return new WaitForEndOfFrame();

        float t = 0;
        while (img.color.a > 0)
        {
            // With timePower 0.25 the fade lasts 4 seconds, or 2 seconds while deadScreen is
            // active. The loop ends once t reaches 1, where Lerp yields 0.
            t += Time.deltaTime * timePower * (!deadScreen.activeSelf ? 1 : 2);
            float decal = Mathf.Lerp(power, 0, Mathf.SmoothStep(0, 1, t));
            img.color = new Color(1, 0, 0, decal);
            yield return new WaitForEndOfFrame();
        }

        img.color = new Color(1, 0, 0, 0);
        // Clearing the handle lets the next Execute start at once, without the strength check.
        currentCoroutine = null;
    }
}
