/*
 * On start, sets the PlayMaker float floatDt to one sixth of the first subtitle clip's length plus
 * one second, then sends BEGIN_FLOAT. For example, an 11 s clip gives 2.
 */
using UnityEngine;
using DG.Tweening;
using HutongGames.PlayMaker;

public class WorldScript : MonoBehaviour {
		
	void Start () {
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
		FsmFloat fsmdt = fsm.Fsm.GetFsmFloat("floatDt");
		fsmdt.Value = (GetComponent<Step>().subtitleAudioClips[0].length + 1) / 6;
		MiscUtil.SendFSMEvent(gameObject, "BEGIN_FLOAT");
	}
	
	void Update () {
	
	}
}
