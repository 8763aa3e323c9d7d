/*
 * Runs one copy of an RPG-style battle screen and its continue screen. Start sizes the
 * choice-button labels and picks the dragon sign sprite by locale. Picking a fight option places
 * and shakes a pointer and locks the right panel. BeginCountDown starts a countdown from 9 that
 * ticks every 1.2 s. While it runs, any key or the restart button leads to ContinueClicked, which
 * has the parent RpgFightVirtual build a fresh copy and destroys this one 2 s later.
 * needCancelCountDown halts the countdown and lets ContinueClicked act only once.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// rpg对战界面车
/// </summary>
public class RpgFight : MonoBehaviour
{

	public GameObject[] fightChoiceBtns;
	public GameObject triangle;
	public GameObject kingHpBar;
	public GameObject myHpBar;
	public GameObject myHpText;
	public GameObject mainInfoText;
	public GameObject rightContent;
	public GameObject[] chioceBtns;
	public AudioClip choiceBtnBeeepClip;
	public AudioClip countDownClip;
	public UnityEngine.UI.Text countDownText;

	public GameObject continueLeftPart;
	public GameObject continueRightPart;
	public GameObject continueTipText;
	public GameObject continueBtns;
	public GameObject continuePromptBtn;
	public GameObject continuePromptText;

	public AudioClip btnShowClip;
	public AudioClip btnClickedClip;
	public AudioClip congrateClip;
	public GameObject tear;

	public GameObject continuePlayer;
	public Sprite standSprite;

	public GameObject dragonSign;
	public Sprite signForChinese;
	public Sprite signForOthers;

    /// <summary>
    /// Set only by BeginCountDown, so key presses are ignored until the countdown starts.
    /// </summary>
    bool needCheckAnyKeyPressed = false;
    private bool needCancelCountDown = false;

	int currentCountDown = 9;
	float countDownInterval = 1.2f;
	void Start ()
	{
		InitBtnTextWidth ();

		if (LocalizeManger.IsWideChineseArea ()) {
			dragonSign.GetComponent<UnityEngine.UI.Image> ().sprite = signForChinese;
		} else {
			dragonSign.GetComponent<UnityEngine.UI.Image> ().sprite = signForOthers;
		}
	}

    private void OnGUI()
    {
        // OnGUI can run several times per frame; the guard in ContinueClicked makes repeated calls
        // harmless.
        CheckAnyKeyPressed();
    }

    void CheckAnyKeyPressed()
    {
        if (!needCheckAnyKeyPressed)
        {
            return;
        }
        Event e = Event.current;

        KeyCode key = e.keyCode;
        // The range runs from just above None up to Menu in enum order, which leaves out the mouse
        // and joystick codes Unity numbers above Menu.
        if (key > KeyCode.None && key <= KeyCode.Menu)
        {
            ContinueClicked();
        }
    }

    void InitBtnTextWidth ()
	{
		// Labels 0 and 1 span the gap from button 0 to button 2 minus 20, e.g. button 0 at x =
		// -300 and button 2 at x = 50 gives 330.
		float btnWidth = fightChoiceBtns [2].transform.localPosition.x - fightChoiceBtns [0].transform.localPosition.x - 20;
		for (int i = 0; i < 2; i++) {
			Vector2 size = MiscUtil.GetRectTransform (fightChoiceBtns [i].GetComponentInChildren<UnityEngine.UI.Text> ()).sizeDelta;
			size.x = btnWidth;
			MiscUtil.GetRectTransform (fightChoiceBtns [i].GetComponentInChildren<UnityEngine.UI.Text> ()).sizeDelta = size;
		}
		RectTransform fatherRT = MiscUtil.GetRectTransform (MiscUtil.GetRectTransform (fightChoiceBtns [2]).parent.gameObject);
		// Labels 2 and 3 stretch from button 2 to the parent's right edge, less 35.
		float maxWidth = fatherRT.rect.xMax - fightChoiceBtns [2].transform.localPosition.x - 35;
		for (int i = 2; i < 4; i++) {
			Vector2 size = MiscUtil.GetRectTransform (fightChoiceBtns [i].GetComponentInChildren<UnityEngine.UI.Text> ()).sizeDelta;
			size.x = maxWidth;
			MiscUtil.GetRectTransform (fightChoiceBtns [i].GetComponentInChildren<UnityEngine.UI.Text> ()).sizeDelta = size;
		}

		for (int i = 0; i < 4; i++) {
			fightChoiceBtns [i].GetComponent<LocalizeButton> ().DoLocalize ();
		}

	}

	public void FightChoiceClicked (FightChoiceBtn btn)
	{
		triangle.SetActive (true);
		triangle.transform.position = btn.focusAnchor.transform.position;
		MiscUtil.SendFSMEvent (triangle, "SHAKE");
		AudioManager.instance.PlayEFX (choiceBtnBeeepClip);

		CanvasGroup group = rightContent.GetComponent<CanvasGroup> ();
		// Turning off interactable on the right panel blocks any further choice after the first
		// click.
		group.interactable = false;
	}


	public void ContinueClicked ()
	{
        if (needCancelCountDown)
        {
            return;
        }
        // Setting the flag first makes later calls return at once and makes any pending CountDown
        // stop.
        needCancelCountDown = true;
		tear.SetActive (false);
		continuePlayer.GetComponent<UnityEngine.UI.Image> ().sprite = standSprite;
		continueBtns.SetActive (false);
		continueTipText.SetActive (false);
		AudioManager.instance.PlayEFX (congrateClip);

		StartCoroutine (MiscUtil.DelaySeconds (2f, () => {
			// The parent builds the replacement before this object is destroyed, so the battle
			// screen is never left empty.
			transform.parent.GetComponent<RpgFightVirtual>().DoReloadStep();
			Destroy(gameObject);
		}));
	}

	public void BeginCountDown ()
	{
		float i = countDownInterval;
        AudioManager.instance.PlayEFX (countDownClip);
        // The first tick sound plays at once, and the first decrement comes 1.2 s later.
        StartCoroutine (MiscUtil.DelaySeconds (i, CountDown));
        needCheckAnyKeyPressed = true;
    }

	void CountDown ()
	{
		if (needCancelCountDown) {
			return;
		}
		float i = countDownInterval;
		// From 9, nine calls show 8 down to 0, and the tenth takes it to -1 and shows the continue
		// buttons, about 12 s after BeginCountDown.
		currentCountDown--;
		if (currentCountDown >= 0) {
			StartCoroutine (MiscUtil.DelaySeconds (i, CountDown));
			AudioManager.instance.PlayEFX (countDownClip);
			countDownText.text = "" + currentCountDown;
		} else {
			continuePromptBtn.SetActive (false);
			continuePromptText.SetActive (false);

			continueBtns.SetActive (true);
			continueTipText.GetComponent<LocalizeText> ().stringID = "CHAPTER_4_2_NEVER_GIVE_UP";
			continueTipText.GetComponent<LocalizeText> ().UpdateLocalize ();
			AudioManager.instance.PlayEFX (btnShowClip);

			// The left part is moved to x = 0 and the right part is hidden, so only the left part
			// stays shown.
			Vector3 lascale = continueLeftPart.transform.localPosition;
			lascale.x = 0;
			continueLeftPart.transform.localPosition = lascale;
			continueRightPart.SetActive (false);
			MiscUtil.SendFSMEvent (continueTipText, "STOP_SHINE");
		}
	}

	public void PromptBtnClicked ()
	{
		AudioManager.instance.PlayEFX (btnClickedClip);
		continuePromptText.SetActive (true);
		continuePromptBtn.SetActive (false); 


	}

	public void RestartClicked ()
	{
		AudioManager.instance.PlayEFX (btnClickedClip);
        ContinueClicked();
	}

	public void NoRestartClicked ()
	{
        // Setting the flag ends the countdown and makes any key press do nothing before the state
        // machine gets BEGIN_GIVE_UP.
        needCancelCountDown = true;
        AudioManager.instance.PlayEFX (btnClickedClip);
		continueBtns.SetActive (false);
		continueTipText.SetActive (false);
        MiscUtil.SendFSMEvent(gameObject, "BEGIN_GIVE_UP");
	}

	public void FinishParentStep ()
	{
		transform.parent.gameObject.GetComponent<Step> ().Finish();
	}


}
