/*
 * At Start, copies the lengths of the step's first two subtitle audio clips into the Main FSM's
 * inDt and inDt2 floats.
 */
using UnityEngine;

public class ManWithArt : MonoBehaviour {

    void Start () {
        CalcIntoDt();
    }
	
	
	void Update () {
	
	}

    private void CalcIntoDt () {
        Step step = GetComponent<Step>();
        PlayMakerFSM fsm = gameObject.GetFSMByName ("Main");

        fsm.Fsm.GetFsmFloat("inDt").Value=step.subtitleAudioClips[0].length;
        
        fsm.Fsm.GetFsmFloat("inDt2").Value=step.subtitleAudioClips[1].length;
    }

}
