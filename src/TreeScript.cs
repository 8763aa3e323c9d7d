/*
 * Drives one step's rotating indicator. ShowRt pre-rotates rtAnchor by an angle from
 * Chapter3_4Manager, then turns it back linearly over the first subtitle clip plus firstWaitDt
 * while fading it in. At the end it sends REACHED to this object's FSM.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DG.Tweening;
using UnityEngine.UI;

public class TreeScript : MonoBehaviour {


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
		// The loop runs once, so dt is the first clip's length plus firstWaitDt, for example 3 s +
		// 2 s = 5 s.
		for (int i = 0; i < 1; i++) {
			dt += step.subtitleAudioClips [i].length;
		}
		dt += gameObject.GetComponent<PlayMakerFSM> ().Fsm.GetFsmFloat ("firstWaitDt").Value;

		float rtDeg = manager.GetInitRt (dt);
		rtAnchor.SetActive (true);
		Quaternion originQuat= rtAnchor.transform.localRotation;	
		// The offset equals the relative tween's -rtDeg, so the anchor finishes at its original
		// rotation.
		rtAnchor.transform.localRotation = Quaternion.Euler (0, 0, originQuat.eulerAngles.z + rtDeg);
		rtAnchor.GetComponent<CanvasGroup> ().alpha = 0;

		Sequence sq = DOTween.Sequence ();
		sq.Append (rtAnchor.transform.DOLocalRotate (new Vector3 (0, 0, -rtDeg), dt, RotateMode.Fast).SetEase (Ease.Linear).SetRelative (true));
		sq.AppendCallback (() =>{MiscUtil.SendFSMEvent(gameObject,"REACHED");});

		sq.Play ();
		// The fade completes at two thirds of dt, for example after 3.33 s of a 5 s turn.
		rtAnchor.GetComponent<CanvasGroup> ().DOFade (1, dt*2/3);
	}
}
