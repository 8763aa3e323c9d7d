/*
 * Shows a countdown from one day that ticks each second by rescheduling CalcTime. Start also sets
 * the FSM's bgmFadeDt to the total length of the first four subtitle clips.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoyalGame : MonoBehaviour {

    public GameObject timeText;

    public GameObject unlockPromptText;

    int timeInSecond = 1 * 60 * 60 * 24;

    // Use this for initialization
    void Start () {
       CalcTime();
        InitBgmFadeDt();
    }

    private void InitBgmFadeDt()
	{
		float totalLength = 0;

		Step step = GetComponent<Step>();

		// Needs at least four clips.
		for (int i = 0; i < 4; i++)
		{
			totalLength += step.subtitleAudioClips[i].length;

		}


		var main = MiscUtil.GetFSMByName(gameObject, "FSM");

		HutongGames.PlayMaker.Fsm fsm = main.Fsm;

		HutongGames.PlayMaker.FsmFloat t = fsm.GetFsmFloat("bgmFadeDt");

		t.Value = totalLength;

	}

    // Update is called once per frame
    void Update () {
		
	}

    void CalcTime()
    {
        // Decrements before display, so the first text is 23 : 59 : 59. Fields are not
        // zero-padded.
        timeInSecond--;
        int hour = timeInSecond / 3600;
		int min = timeInSecond / 60 % 60;
		int second = timeInSecond % 60 ;

        timeText.GetComponent<Text>().text = String.Format("{0} : {1} : {2}",hour,min,second);

        string content = LocalizeManger.GetString("CHAPTER_4_2_ROYAL_UNLOCK_CONTENT");

        unlockPromptText.GetComponent<Text>().text = String.Format(content ,hour,min,second);

        StartCoroutine(MiscUtil.DelaySeconds(1,()=>{
            CalcTime();
        }));
    }
}
