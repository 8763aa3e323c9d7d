/*
 * Spawns output files: each file gets nine random 0/1 digits behind a mask of zero width and is
 * handed to this object's state machine and to the chapter manager as the current file.
 * RefreshSrsText shows a localized number that rises by one per call.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using UnityEngine.UI;

public class ProducerScript : MonoBehaviour {

	public GameObject outputFilePrefab;
    public GameObject outputFiles;
    public Text SrsText;

    public Chapter2_6Manager chapterManager;

    PlayMakerFSM fsm;
    int index = 1;

	// Use this for initialization
	void Start () 
    {
        fsm = GetComponent<PlayMakerFSM>();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void RefreshSrsText()
    {
        string format = LocalizeManger.GetString("CHAPTER_2_6_SRS");
        // index starts at 1, so the first call shows 1102 and the next 1103.
        SrsText.text = string.Format(format, 1101 + index);
        index++;
    }

    public void InstantiateOutputFile()
    {
        GameObject file = GameObject.Instantiate<GameObject>(outputFilePrefab);
        file.transform.parent = outputFiles.transform;
        file.transform.localScale = Vector3.one;
        file.GetComponent<RectTransform>().anchoredPosition = new Vector2(-3, 23);
        GameObject mask = file.transform.GetChild(0).gameObject;
        Vector2 sizeDelta = mask.GetComponent<RectTransform>().sizeDelta;
        // With zero width the mask hides the digits until it is widened.
        sizeDelta.x = 0;
        mask.GetComponent<RectTransform>().sizeDelta = sizeDelta;

        fsm.Fsm.GetFsmGameObject("outputFile").Value = file;
        fsm.Fsm.GetFsmGameObject("textMask").Value = mask;
        chapterManager.currentOutputFile = file;

        Text text = mask.transform.GetChild(0).GetComponent<Text>();

        string fullStr = string.Empty;
        for (int i = 0 ; i < 9; i++)
        {
            fullStr += MiscUtil.RandomBool() ? 1 : 0;
        }
        text.text = fullStr;
        file.GetComponent<OutputFileScript>().fullText = fullStr;
        file.GetComponent<PlayMakerFSM>().Fsm.GetFsmGameObject("producer").Value = this.gameObject;
    }
}
