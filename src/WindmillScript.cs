/*
 * Drives the windmill step's indicator. ShowRt offsets rtAnchor by an angle from
 * Chapter3_4Manager, then turns it back linearly over the combined length of subtitle clips 1 to 3
 * while fading it in. At the end it sends REACHED to this object's FSM.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DG.Tweening;
using UnityEngine.UI;

public class WindmillScript : MonoBehaviour {

	public Chapter3_4Manager manager;
	public GameObject rtAnchor;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ShowRt()
	{
		Step step = gameObject.GetComponent<Step> ();
		float dt = 0;
		// Sums the second through fourth clips, skipping the first, with no extra wait. For
		// example, 2 + 3 + 4 gives 9 s.
		for (int i = 1; i < 4; i++) {
			dt += step.subtitleAudioClips [i].length;
		}

		float rtDeg = manager.GetInitRt (dt);
		rtAnchor.SetActive (true);
		Quaternion originQuat= rtAnchor.transform.localRotation;	
		// The pre-rotation by rtDeg is undone by the relative -rtDeg tween, ending at the original
		// angle.
		rtAnchor.transform.localRotation = Quaternion.Euler (0, 0, originQuat.eulerAngles.z + rtDeg);
		rtAnchor.GetComponent<CanvasGroup> ().alpha = 0;

		Sequence sq = DOTween.Sequence ();
		sq.Append (rtAnchor.transform.DOLocalRotate (new Vector3 (0, 0, -rtDeg), dt, RotateMode.Fast).SetEase (Ease.Linear).SetRelative (true));
		sq.AppendCallback (() =>{MiscUtil.SendFSMEvent(gameObject,"REACHED");});

		sq.Play ();
		// The fade finishes at two thirds of dt, for example 6 s of a 9 s turn.
		rtAnchor.GetComponent<CanvasGroup> ().DOFade (1, dt*2/3);
	}
}
