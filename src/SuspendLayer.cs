/*
 * Pause layer: Escape opens and closes it through its state-machine events, and quitting fades the
 * screen and all audio before returning to Home.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SuspendLayer : MonoBehaviour {
	public bool inShow;
	public AudioClip btnClickClip;
	public GameObject transitionLayer;
	public GameObject optionLayer;
	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update() {
		// 1.监听Escape事件
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (!inShow) {
				inShow = true;
				MiscUtil.SendFSMEvent(this.gameObject, "SHOW");
			} else {
				// While the options panel takes raycasts, Escape backs out of it instead of hiding
				// the layer.
				bool optionBarShow = optionLayer.GetComponent<CanvasGroup>().blocksRaycasts;
				if (optionBarShow) {
					MiscUtil.SendFSMEvent(this.gameObject, "BACK_CLICKED");
				} else {
					inShow = false;
					MiscUtil.SendFSMEvent(this.gameObject, "HIDE");
				}
			}
		}
	}

	public void QuitClicked() {
		var during = 1.5f;
		var cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		var bgColor = cam.backgroundColor;
		var whiteTheme = Home.isWhiteTheme;
		Color transitionColor = Color.black;
		if (whiteTheme) {
			transitionColor = Color.white;
		} else {
			transitionColor = Color.black;
		}
		transitionColor.a = 0;
		// The cover starts transparent in the color of the next Home theme and fades in over the
		// same 1.5 seconds as the audio; Home loads when the audio fade ends, while the
		// last-played time is saved immediately.
		transitionLayer.GetComponent<Image>().color = transitionColor;
		transitionLayer.GetComponent<Image>().DOFade(1, during);
		AudioManager.instance.PlayEFX(btnClickClip);
		AudioManager.instance.FadeAll(during, () => {
			SceneManager.LoadScene("Home");
		});
		SaveManager.RefreshLastTime();
	}

}
