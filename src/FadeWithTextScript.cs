/*
 * At Start, writes four timing values into the step's PlayMaker FSM, each a fixed fraction of one
 * subtitle clip's length.
 */
using UnityEngine;

public class FadeWithTextScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		InitDt ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
		
	private void InitDt()
	{
		Step step = gameObject.GetComponent<Step> ();
		HutongGames.PlayMaker.Fsm fsm = gameObject.GetComponent<PlayMakerFSM> ().Fsm;
		// At least four clips are needed. For example, a 5 s first clip gives dt1 = 3 s, while dt4
		// equals the fourth clip's full length.
		fsm.GetFsmFloat ("dt1").Value = step.subtitleAudioClips [0].length * 0.6f;
		fsm.GetFsmFloat ("dt2").Value = step.subtitleAudioClips [1].length * 0.6f;
		fsm.GetFsmFloat ("dt3").Value = step.subtitleAudioClips [2].length * 0.5f;
		fsm.GetFsmFloat ("dt4").Value = step.subtitleAudioClips [3].length * 1.0f;
	}

}
