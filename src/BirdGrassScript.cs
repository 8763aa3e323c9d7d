/*
 * Drives this step's rotating indicator. At Start, the PlayMaker FSM's freeDt is set to half the
 * length of the third subtitle clip. ShowRt turns rtAnchor from an offset back to its starting
 * angle, taking the first clip plus firstWaitDt, and sends REACHED when done.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DG.Tweening;
using UnityEngine.UI;

public class BirdGrassScript : MonoBehaviour {

	public Chapter3_4Manager manager;
	public GameObject rtAnchor;

	// Use this for initialization
	void Start () {
		float imgDt = gameObject.GetComponent<Step> ().subtitleAudioClips [2].length;
		PlayMakerFSM fsm = gameObject.GetComponent<PlayMakerFSM> ();
		// For example, a 6 s third clip gives a freeDt of 3 s.
		fsm.Fsm.GetFsmFloat ("freeDt").Value = imgDt / 2;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ShowRt()
	{
		Step step = gameObject.GetComponent<Step> ();
		float dt = 0;
		// The loop runs once, so dt is the first clip's length plus firstWaitDt, for example 4 s +
		// 1 s = 5 s.
		for (int i = 0; i < 1; i++) {
			dt += step.subtitleAudioClips [i].length;
		}
		dt += gameObject.GetComponent<PlayMakerFSM> ().Fsm.GetFsmFloat ("firstWaitDt").Value;

		float rtDeg = manager.GetInitRt (dt);
		rtAnchor.SetActive (true);
		Quaternion originQuat= rtAnchor.transform.localRotation;	
		// This offsets the anchor by rtDeg, so the relative tween below (by -rtDeg over dt) ends
		// exactly at the starting rotation.
		rtAnchor.transform.localRotation = Quaternion.Euler (0, 0, originQuat.eulerAngles.z + rtDeg);
		rtAnchor.GetComponent<CanvasGroup> ().alpha = 0;

		Sequence sq = DOTween.Sequence ();
		sq.Append (rtAnchor.transform.DOLocalRotate (new Vector3 (0, 0, -rtDeg), dt, RotateMode.Fast).SetEase (Ease.Linear).SetRelative (true));
		sq.AppendCallback (() =>{MiscUtil.SendFSMEvent(gameObject,"REACHED");});

		sq.Play ();
		// The fade-in runs alongside the rotation and finishes at two thirds of dt.
		rtAnchor.GetComponent<CanvasGroup> ().DOFade (1, dt*2/3);
	}
}
