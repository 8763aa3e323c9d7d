/*
 * Animates one step's stone scene. ShowRt turns rtAnchor from an offset back to its starting angle
 * over the first subtitle clip plus firstWaitDt, fading it in and sending REACHED at the end.
 * Meanwhile the stone spins one full turn over the same time. ShowSisters reveals the children of
 * sisters one after another.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using DG.Tweening;
using System.Collections.Generic;

public class FlyStoneScript : MonoBehaviour {

	public Chapter3_4Manager manager;
	public GameObject rtAnchor;
	public GameObject stone;
	public GameObject sisters;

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
		// A single pass, so dt is the first clip's length plus the FSM's firstWaitDt.
		for (int i = 0; i < 1; i++) {
			dt += step.subtitleAudioClips [i].length;
		}
		dt += gameObject.GetComponent<PlayMakerFSM> ().Fsm.GetFsmFloat ("firstWaitDt").Value;

		float rtDeg = manager.GetInitRt (dt);
		rtAnchor.SetActive (true);
		Quaternion originQuat= rtAnchor.transform.localRotation;	
		// The anchor is pre-rotated by rtDeg so the relative -rtDeg tween lands back on the
		// original angle.
		rtAnchor.transform.localRotation = Quaternion.Euler (0, 0, originQuat.eulerAngles.z + rtDeg);
		rtAnchor.GetComponent<CanvasGroup> ().alpha = 0;

		Sequence sq = DOTween.Sequence ();
		sq.Append (rtAnchor.transform.DOLocalRotate (new Vector3 (0, 0, -rtDeg), dt, RotateMode.Fast).SetEase (Ease.Linear).SetRelative (true));
		sq.AppendCallback (() =>{MiscUtil.SendFSMEvent(gameObject,"REACHED");});

		sq.Play ();
		rtAnchor.GetComponent<CanvasGroup> ().DOFade (1, dt*2/3);

		// A relative 360° spin, eased out over dt, runs in parallel with the sequence.
		stone.transform.DOLocalRotate (new Vector3 (0, 0, 360), dt, RotateMode.Fast).SetEase (Ease.OutSine).SetRelative (true);
	}

	public void ShowSisters()
	{
		StartCoroutine (ShowSistersI ());
	}

	/// <summary>
	/// Activates each child in order with a 0.3 s pause after each one. With four children, the
	/// last appears 0.9 s after the first.
	/// </summary>
	private IEnumerator ShowSistersI()
	{
		int count = sisters.transform.childCount;
		for (int i = 0; i < count; i++) {
			GameObject sis = sisters.transform.GetChild (i).gameObject;
			sis.SetActive (true);
			yield return new WaitForSeconds (0.3f);
		}
	}
}
