using UnityEngine;

public class Phonograph : MonoBehaviour {
	// Use this for initialization
	void Start () {
        InitBlackFadeDt();
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// The black fade waits as long as the first subtitle clip, so the Step needs at least one
    /// clip.
    /// </summary>
    private void InitBlackFadeDt()
    {
        Step step = gameObject.GetComponent<Step>();

        float clipLength = step.subtitleAudioClips[0].length;

        var main = MiscUtil.GetFSMByName(gameObject, "Main");

        HutongGames.PlayMaker.FsmFloat dt = main.Fsm.GetFsmFloat("fadeBlackDt");

        dt.Value = clipLength;
    }
}
