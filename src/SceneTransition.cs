/*
 * Runs a full-screen overlay that slides in from the right to cover scene loads and slides out to
 * the left to reveal the new scene. One instance is kept across scenes, created on first access
 * from a Resources prefab; StartTransition and StopTransition each cancel the running coroutine
 * before starting Transition, which owns the overlay held in CurrentTransitionEntity and destroys
 * it after sliding out. While an overlay exists, Update rewrites its status text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneTransition : MonoBehaviour {

	#region Singleton setup
	private static SceneTransition _instance;
	
	public static SceneTransition Instance {
		get {
			if (_instance == null) {
				// The new object's Awake runs during Instantiate and already registers it, as
				// _instance is still null then.
				GameObject gameObject = Instantiate(Resources.Load("Prefabs/SceneTransition"), Vector2.zero, Quaternion.identity) as GameObject;
				_instance = gameObject.GetComponent<SceneTransition>();
				DontDestroyOnLoad(gameObject);
			}
			return _instance;
		}
		set {
			_instance = value;
		}
    }

	private void Awake() {
		// Any later copy removes itself, so only the first registered instance survives.
		if (_instance != null && _instance != this) {
			Destroy(this.gameObject);
			return;
		}

        #pragma warning disable 618
        SceneTransition.Instance = this;
        #pragma warning restore 618

		DontDestroyOnLoad(this.gameObject);
	}
    #endregion

    public GameObject		transitionPrefab;
	public GameObject 		CurrentTransitionEntity	{ get; set; }
	
	private IEnumerator 	currentRoutine;

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		if (this.CurrentTransitionEntity != null) {
			RectTransform	transitionRect = this.CurrentTransitionEntity.transform.GetChild(0).GetComponent<RectTransform>();
			// Outside the scene named game, in any letter case, shows Loading...; in it,
			// Connecting... until local player data exists, then Ready!.
			transitionRect.FindChild("Test").GetComponent<Text>().text = 	(SceneManager.GetActiveScene().name.ToLower() != "game") ? 	"Loading..." : 
																			(PlayerData.LOCAL_PLAYERDATA == null) ? "Connecting..." : "Ready!";
		}
	}

	public void DirectChangeScene(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}

	public void StartTransition(float delay) {
		if (this.transitionPrefab == null) {
			return;
		}

		if (this.currentRoutine != null) {
			StopCoroutine(this.currentRoutine);
		}
		// The old overlay is destroyed so a fresh one slides in; StopTransition instead keeps the
		// current one to slide it out.
		if (this.CurrentTransitionEntity != null) {
			Destroy(this.CurrentTransitionEntity);
			this.CurrentTransitionEntity = null;
		}
		
		this.currentRoutine = Transition(true, delay);
		StartCoroutine(this.currentRoutine);
	}

	public void StopTransition(float delay) {
		if (this.transitionPrefab == null) {
			return;
		}

		if (this.currentRoutine != null) {
			StopCoroutine(this.currentRoutine);
		}
		
		this.currentRoutine = Transition(false, delay);
		StartCoroutine(this.currentRoutine);
	}

	public void KillTransition() {
		if (this.transitionPrefab == null || this.CurrentTransitionEntity == null) {
			return;
		}
		
		if (this.currentRoutine != null) {
			StopCoroutine(this.currentRoutine);
		}
		if (this.CurrentTransitionEntity != null) {
			Destroy(this.CurrentTransitionEntity);
			this.CurrentTransitionEntity = null;
		}
	}

	public IEnumerator Transition(bool start, float time) {
		float colorR = 0.04f;
		float colorG = 0.04f;
		float colorB = 0.04f;

		if (start) {
			string[] transitionText = new string[] { "Show time!", "Yo dude", "What'up!", "Do you want some?", "It's the bomb!", "Yeah, baby, yeah!", "Tonight is the night", "Time to kill", "Back in black", "Let's go!" };

			this.CurrentTransitionEntity = Instantiate(this.transitionPrefab) as GameObject;
			// The overlay is kept across scene loads so it can cover the load and be slid out in
			// the next scene.
			DontDestroyOnLoad(this.CurrentTransitionEntity);

			RectTransform 	rt = this.CurrentTransitionEntity.transform.GetChild(0).GetComponent<RectTransform>();
			RectTransform 	rtText = rt.FindChild("Text").GetComponent<RectTransform>();
			rtText.GetComponent<Text>().text = transitionText[Random.Range(0, transitionText.Length)];
			
			Image			img = this.CurrentTransitionEntity.transform.GetChild(0).GetComponent<Image>();
			
			rt.anchoredPosition = new Vector2(Screen.width, 0.0f);
			img.color = new Color(colorR, colorG, colorB, 0.0f);
			yield return new WaitForEndOfFrame();
			
			float t = 0.0f;
			float startPos = rt.anchoredPosition.x;
			do {
				// t advances once per fixed step, so the slide takes about time seconds; with a
				// 0.02 step and time 0.5, t reaches 1 after 25 steps.
				t += Time.fixedDeltaTime / time;
				float newPosX = Mathf.Lerp(startPos, 0.0f, Mathf.SmoothStep(0.0f, 1.0f, t));
				
				rt.anchoredPosition = new Vector2(newPosX, rt.anchoredPosition.y);
				// Alpha rises as the panel moves in: on a 1920-pixel screen at x = 960 it is 1 -
				// 960/1920 = 0.5.
				img.color = new Color(colorR, colorG, colorB, 1 - (rt.anchoredPosition.x / Screen.width));
			
				// The text moves at half the panel's offset, so it lags behind for a parallax
				// effect.
				rtText.anchoredPosition = new Vector2(rt.anchoredPosition.x / 2.0f, rtText.anchoredPosition.y);
				yield return new WaitForFixedUpdate();
			} while (rt.anchoredPosition.x > 1.0f);
			rt.anchoredPosition = new Vector2(0.0f, rt.anchoredPosition.y);
			img.color = new Color(colorR, colorG, colorB, 1.0f);

			// The Disconnect child appears only if the overlay is still shown four seconds after
			// covering the screen.
			yield return new WaitForSeconds(4.0f);

			rt.FindChild("Disconnect").gameObject.SetActive(true);
		} else {

			if (this.CurrentTransitionEntity != null) {
				RectTransform 	rt = this.CurrentTransitionEntity.transform.GetChild(0).GetComponent<RectTransform>();
				RectTransform 	rtText = rt.FindChild("Text").GetComponent<RectTransform>();
				Image			img = this.CurrentTransitionEntity.transform.GetChild(0).GetComponent<Image>();

				rt.FindChild("Waiting").gameObject.SetActive(false);
				rt.FindChild("Ping").gameObject.SetActive(false);
				rt.FindChild("Disconnect").gameObject.SetActive(false);

				rt.anchoredPosition = new Vector2(0.0f, 0.0f);
				img.color = new Color(colorR, colorG, colorB, 1.0f);
				yield return new WaitForEndOfFrame();

				float t = 0.0f;
				do {
					t += Time.fixedDeltaTime / time;
					// Stops one pixel short of a full width; the loop ends once t reaches 1 and x
					// equals that target, leaving alpha near 1/Screen.width.
					float newPosX = Mathf.Lerp(0.0f, -Screen.width + 1.0f, Mathf.SmoothStep(0.0f, 1.0f, t));
						
					rt.anchoredPosition = new Vector2(newPosX, rt.anchoredPosition.y);
					img.color = new Color(colorR, colorG, colorB, 1 - (rt.anchoredPosition.x / -Screen.width));
					
					rtText.anchoredPosition = new Vector2(rt.anchoredPosition.x / 2.0f, rtText.anchoredPosition.y);
					yield return new WaitForFixedUpdate();
				} while (rt.anchoredPosition.x > -Screen.width + 1.0f);

				if (this.CurrentTransitionEntity != null) {
					Destroy(this.CurrentTransitionEntity);
					this.CurrentTransitionEntity = null;
				}
			}
		}
	}
}
