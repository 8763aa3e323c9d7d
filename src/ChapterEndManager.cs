/*
 * Runs the closing chapter. An alarm rings on a repeating timer until the player answers the eye
 * prompt, and that answer picks the ending music and starts the epilogue. At start it wires the
 * eye control's events and fills the result pies from saved preferences. Once endShowComplete
 * becomes true, a Fire1 press fades the screen and all audio, then loads the Home scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class ChapterEndManager: ChapterBaseManager {

	public GameObject eye;
	public GameObject ellipse;
	public GameObject alarm;
	public AudioClip alarmClip;
	public float alarmInterval;
	/// <summary>
	/// Set by either eye button. The ring loop checks it before each ring, and EyeClosed checks it
	/// to decide whether an ending has been chosen.
	/// </summary>
	bool needStopRing;
	public Step step1;
	public AudioClip endBgmCouraged;
	public AudioClip endBgmSad;
	public GameObject[] pies;
	public GameObject black;
	public bool endShowComplete = false;

	bool isCouragedMan;

	void Start() {
		base.Start ();


		InitEyeCallbacks ();
		InitPies ();
	}

	void InitEyeCallbacks() {
		var eyeControl = ellipse.GetComponent<EyeControl> ();

		eyeControl.eyePartFinished += EyeClosed;
		eyeControl.eyeSkipClicked += EyeSkipClicked;
		eyeControl.eyeStopClicked += EyeStopClicked;
		eyeControl.needCloseToZero = true;

		eyeControl.Init (0);
	}

	void InitPies() {
		// default value
		var defaultChoice = new int[] {35, 80, 40};
		// Saved choice percentages default to 35, 80 and 40. Each "you chose" flag counts as true
		// when its preference is unset, because GetInt falls back to 1.
		var defaultChoosed = new bool[] {true, true, true};
		defaultChoosed [0] = PlayerPrefs.GetInt (PrefDef.PREF_I_PLAYER_CHOSSED_HYPOCRITICAL_YES, 1) == 1;
		defaultChoosed [1] = PlayerPrefs.GetInt (PrefDef.PREF_I_PLAYER_CHOSSED_C_SHARP, 1) == 1;
		defaultChoosed [2] = PlayerPrefs.GetInt (PrefDef.PREF_I_PLAYER_GOT_PROCRASTINATION_ACHIEV, 1) == 1;

		// Pie i reads its own percentage key and the text PIE_CHOICE_TEXT_{i+1}, so pies must hold
		// at most three entries to stay within the default arrays. A saved 35 becomes a pie
		// fraction of 0.35.
		for (int i = 0; i < pies.Length; i++) {
			var choiceValue = PlayerPrefs.GetInt (PrefDef.PREF_S_CHOICE_PER_PREFIX + i, defaultChoice [i]);
			var piePercent = MiscUtil.GetFSMByName (pies [i], "FSM").Fsm.GetFsmFloat ("per");
			var pieChoice = pies [i].GetComponent<PieChoice> ();
		
			piePercent.Value = choiceValue / 100f;
			pieChoice.textDesc.text = string.Format (LocalizeManger.GetString ("PIE_CHOICE_TEXT_" + (i + 1)), choiceValue);
			pieChoice.textPlayerChoice.text = defaultChoosed [i] ? LocalizeManger.GetString ("PIE_CHOICE_TEXT_YOU") : LocalizeManger.GetString ("PIE_CHOICE_TEXT_NOT_YOU");
		}
	}

	void Update() {
		// when end show completed
		if (endShowComplete && Input.GetButtonDown("Fire1")) {
			// Cleared first so that further presses during the fade do not start it again.
			endShowComplete = false;

			var isWhite = Home.isWhiteTheme;
			var color = Color.black;

			if (isWhite) {
				color = Color.white;
			}
			else {
				color = Color.black;
			}
			// Alpha starts at zero so DOFade takes the overlay from transparent to the theme
			// colour over 2.5 seconds, alongside the audio fade that then loads Home.
			color.a = 0;

			var fadeSeconds = 2.5f;
			black.GetComponent<Image> ().color = color;
			black.GetComponent<Image> ().DOFade (1f, fadeSeconds);
			AudioManager.instance.FadeAll (fadeSeconds, () => {
				SceneManager.LoadScene("Home");
			});
		}
	}
		
	public void LoopRing() {
		StartCoroutine (MiscUtil.DelaySeconds (alarmInterval, LoopRingInner));
	}

	/// <summary>
	/// Reschedules itself after every ring, so the alarm sounds every alarmInterval seconds until
	/// needStopRing is set. A delay already pending still runs once and just returns.
	/// </summary>
	void LoopRingInner() {
		if (needStopRing) {
			return;
		}

		ShakeAlarm ();
		AudioManager.instance.PlayEFX (alarmClip, false);
		StartCoroutine (MiscUtil.DelaySeconds (alarmInterval, LoopRingInner));
	}

	/// <summary>
	/// Skipping fades out the effects over three seconds, stops the effects source and picks the
	/// sad ending.
	/// </summary>
	void EyeSkipClicked () {
		AudioManager.instance.FadeEFX (3f, () => {
			AudioManager.instance.efxSource.Stop();
		}, true);
		isCouragedMan = false;
		needStopRing = true;
	}

	void EyeStopClicked () {
		isCouragedMan = true;
		needStopRing = true;
	}

	/// <summary>
	/// Closing the eye before any choice does nothing. After a choice, the matching ending track
	/// plays and step1's FSM receives BEGIN_EPILOGUE.
	/// </summary>
	void EyeClosed (int tag) {
		if (needStopRing) {
			AudioClip audioClip = isCouragedMan ? endBgmCouraged : endBgmSad;
			AudioManager.instance.PlayBGM (audioClip);
			MiscUtil.SendFSMEvent (step1.gameObject, "BEGIN_EPILOGUE");
		}
	}

	/// <summary>
	/// Triggers the alarm animation and returns the Animator to its normal state 1.3 seconds later.
	/// </summary>
	public void ShakeAlarm() {
		alarm.GetComponent<Animator> ().SetTrigger ("alarm");
		StartCoroutine(MiscUtil.DelaySeconds (1.3f, () => {
			alarm.GetComponent<Animator> ().SetTrigger ("normal");
		}));
	}
}
