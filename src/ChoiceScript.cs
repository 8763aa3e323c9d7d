/*
 * Tracks which of the three choice types have been clicked and fires ALL_CHOOSED on this object's
 * state machine once each has been clicked at least once. Every click also spawns an error mark
 * and rewrites the question with the clicked choice's localized content.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;

public class ChoiceScript : MonoBehaviour {

	public GameObject errorMarkPrefab;
    public GameObject form;
    public Text question;

    /// <summary>
    /// Indexed by the CHOICE_TYPE value cast to int, so only values 0 to 2 fit.
    /// </summary>
    private bool[] choosed = new bool[3];

	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < 3; i++)
        {
            choosed[i] = false;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    public void ChoiceClicked(CHOICE_TYPE type)
    {
        int index = (int) type;
        choosed[index] = true;

        bool isFinish = true;
        for (int i = 0; i < 3; i++)
        {
            if (!choosed[i])
            {
                isFinish  = false;
                break;
            }
        }
        if (isFinish)
        {
            MiscUtil.SendFSMEvent(this.gameObject, "ALL_CHOOSED");
        }

        ShowErrorMark();
        string format = LocalizeManger.GetString("CHAPTER_3_1_1");
        // Content keys are numbered from 1, so type 0 reads CHOICE_CONTENT_1.
        string contentSample = LocalizeManger.GetString("CHAPTER_3_1_CHOICE_CONTENT_" + (index+1));
        question.text = string.Format(format, " <i><size=90>" + contentSample + " </size></i>");
    }

    private void ShowErrorMark()
    {
        GameObject go = GameObject.Instantiate<GameObject>(errorMarkPrefab);
        go.transform.parent = form.transform;
        go.transform.localScale = Vector3.one;
        // Integer Random.Range excludes the upper bound, so x falls in 11 to 225 and y in 77 to
        // 102.
        go.GetComponent<RectTransform>().localPosition = new Vector2(Random.Range(11, 226), Random.Range(77, 103));
        AudioManager.instance.PlayEFX("Error", true);
    }
}
