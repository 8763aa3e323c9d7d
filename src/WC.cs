/*
 * Runs a hold-to-fill interaction. After BeginIncubateMode, each frame the button is held adds to
 * a running total toward 8 s and widens the progress mask; when it is full, the button is hidden
 * and PROGRESS_MAX is sent. The first press hides the bubble and the current subtitle, shows the
 * progress bar and swaps in the cute eye. Each press and release swaps player1 and player2.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

public class WC : MonoBehaviour
{
	public MyButton btn;
	public GameObject progress;
	public GameObject progressInnerMask;
	public GameObject bubble;
	public GameObject player1;
	public GameObject player2;
	public GameObject bulb;
	public Sprite cuteEye;
	public GameObject player1Eye;

	float fullIncubateDt = 8;

	bool incubateMode = false;

	float sumDt = 0f;

	/// <summary>
	/// Makes the first-press setup run once only.
	/// </summary>
	private bool firstPress = true;

    private MyButton.MySelectionState lastState;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (incubateMode) {
			UpdatePress ();
		}
	}

	void UpdatePress ()
	{
		float dt = Time.deltaTime;
		Debug.Log(btn.myCurrentSelectionState);
		if (btn.myCurrentSelectionState == MyButton.MySelectionState.Pressed) {
			if (firstPress) {
				firstPress = false;
				bubble.SetActive (false);
				progress.SetActive (true); 
				GetComponent<Step> ().SmartHideCurrentSubtitle (0);
				player1Eye.GetComponent<UnityEngine.UI.Image> ().sprite = cuteEye;
			} 
			sumDt += dt;
			// Held time adds up across releases because sumDt is never reset; 4 s in total gives
			// 0.5 and a width of 325.
			float percent = sumDt / fullIncubateDt;
			if (percent > 1) {
				// Clamping to exactly 1 lets the equality test below fire.
				percent = 1;
			}
			Vector2 size = MiscUtil.GetRectTransform (progressInnerMask).sizeDelta;
			size.x = percent * 650;
			MiscUtil.GetRectTransform (progressInnerMask).sizeDelta = size; 

			// Comparing with the last frame's state swaps the players only when a press starts or
			// ends.
			if (lastState != MyButton.MySelectionState.Pressed) {
				player2.SetActive (true);
				player1.SetActive (false);
			}
			if (percent == 1) {
				ProgressMax ();
			}
		} else {
			if (lastState == MyButton.MySelectionState.Pressed) {
				player2.SetActive (false);
				player1.SetActive (true);
			}
		}

		lastState = btn.myCurrentSelectionState;
	}

	void ProgressMax ()
	{
		incubateMode = false;
		btn.gameObject.SetActive (false);
		MiscUtil.SendFSMEvent (gameObject, "PROGRESS_MAX");
	}

	public void BeginIncubateMode ()
	{
		incubateMode = true;

	}
}
