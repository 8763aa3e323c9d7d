/*
 * Handles an alarm-setting scene built on ChapterBaseManager. Two picker columns report the
 * selected hour and minute and whether they are still scrolling. Each frame, CheckTime watches for
 * both columns resting on 6:00. If that still holds one second later, steps[1] receives
 * ALARM_SET_COMPLETE and the bell hint is hidden.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Picker;

public class Chapter1_2Manager : ChapterBaseManager
{
	int currentIndex = 0;
	GameObject currentStep;
	public Picker.MassivePickerScrollRect hourColumn;
	public Picker.MassivePickerScrollRect minuteColumn;
	public AudioClip tickClip;
	public UnityEngine.UI.Text titleText;
	public GameObject bellDesc;

	int currentH = 0;
	int currentM = 0;

	bool hourStopped = true;
	bool minuteStoppped = true;

	bool timeSetRight = false;

	new void Awake ()
	{
		base.Awake ();
	}

	// Use this for initialization
	void Start ()
	{
		base.Start ();
		
	}
	
	public void Step_AlarmSet (Step step)
	{
		// The bell appears at 1.5 s and its description at 3 s, and both are hidden at 12 s unless
		// CheckTime hides them first.
		StartCoroutine (MiscUtil.DelaySeconds (1.5f, () => {
			bell.SetActive (true);
			bell.GetComponent<Animator> ().SetTrigger ("static");
		}));
		StartCoroutine (MiscUtil.DelaySeconds (3f, () => {
			bellDesc.SetActive (true);

		}));
		StartCoroutine (MiscUtil.DelaySeconds (12f, () => {
			bell.SetActive (false);
			bellDesc.SetActive (false);
		}));
	}

	public void Step_GetUp (Step step)
	{
	}


	public void Step_ClassRoom (Step step)
	{
	}
	// Update is called once per frame
	void Update ()
	{
		CheckTime ();
	}

	void CheckTime ()
	{
		if (timeSetRight) {
			return;
		}
		// While the columns rest on 6:00, every frame starts another delayed check; the first
		// check that passes sets timeSetRight, so the event is sent only once.
		if ((hourStopped) && (minuteStoppped) && currentH == 6 && currentM == 0) {
			StartCoroutine (MiscUtil.DelaySeconds (1f, () => {
				if ((hourStopped) && (minuteStoppped) && currentH == 6 && currentM == 0 && !timeSetRight) {
					timeSetRight = true;
					MiscUtil.SendFSMEvent (steps [1].GetComponent<Step> (), "ALARM_SET_COMPLETE");
					bell.SetActive (false);
					bellDesc.SetActive (false);
				}
			}));
		}
	}
	public void OnHourSelected (int h)
	{
		// The tick plays only when the selected value changes, so repeated reports of the same
		// value stay silent.
		if (currentH != h) {
			AudioManager.instance.PlayEFX (tickClip, false);
		}
		currentH = h;
	}

	public void OnHourScrolled (Vector2 v)
	{
		// A column counts as stopped only when its vertical velocity is exactly zero.
		if (hourColumn.velocity.y == 0) {
			hourStopped = true;
		} else {
			hourStopped = false;
		}
	}

	public void OnMinuteSelected (int m)
	{
		if (currentM != m) {
			AudioManager.instance.PlayEFX (tickClip, false);
		}
		currentM = m;
	}

	public void OnMinuteScrolled (Vector2 v)
	{
		if (minuteColumn.velocity.y == 0) {
			minuteStoppped = true;
		} else {
			minuteStoppped = false;
		}
	}

	public void LoadNext() {
		SceneManager.LoadScene ("Chapter1_3");
	}


}
