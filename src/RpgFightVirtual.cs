/*
 * Hosts the battle and counts attempts. Start plays the battle music and counts the first try
 * against the RpgFight already set in innerScript. DoReloadStep puts a fresh copy of
 * innerStepPrefab under this object, resets its transform and size, and counts another try. From
 * the fourth try on, the fourth choice button and the continue prompt button are shown.
 */
using UnityEngine;

public class RpgFightVirtual : MonoBehaviour
{
	public AudioClip bgmForPokemon;
	public int tryCount = 0;
	public GameObject innerStepPrefab;

	public RpgFight innerScript;
	void Start ()
	{
		AudioManager.instance.PlayBGM (bgmForPokemon);
		tryCount++;
		InitInnerStep ();
	}

	void Update ()
	{
		
	}

	public void DoReloadStep ()
	{
		GameObject innerStep = GameObject.Instantiate(innerStepPrefab,transform) as GameObject;
		innerStep.transform.parent = transform;
		innerStep.transform.localScale = Vector3.one;
		// Zero sizeDelta makes the copy's rect match its anchors inside this parent.
		MiscUtil.GetRectTransform (innerStep).sizeDelta = Vector2.zero;
		innerStep.transform.localPosition = Vector3.zero;
		tryCount++;
		innerScript = innerStep.GetComponent<RpgFight> ();
		InitInnerStep ();
	}

	void InitInnerStep ()
	{
		// tryCount is 1 after Start, so these buttons first appear after the third reload.
		if (tryCount >= 4) {
			innerScript.chioceBtns [3].SetActive (true);
		} else {
			innerScript.chioceBtns [3].SetActive (false);
		}
		if (tryCount >= 4) {
			innerScript.continuePromptBtn.SetActive (true);
		} else {
			innerScript.continuePromptBtn.SetActive (false);
		}
	}
}
