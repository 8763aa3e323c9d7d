/*
 * Drives the resignation letter. The time labels are filled from today's date. The player then
 * writes either the Chinese keywords, one per in-order outline click, or the localized content,
 * one word or character per frame click. Each piece plays a write sound and a short pen scribble,
 * and the last piece fires ALL_WRITEN. currentIndex counts progress on both paths.
 */
#define VERSION_MOBILE

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class ResignScript : MonoBehaviour {

    public GameObject[] words;
    public GameObject pen;

    public Text inTimeText;
    public Text applyTimeText;
    public Text contentText;
    public GameObject allowedCN;
    public GameObject allowedOtherLang;

    private int currentIndex;
    private string[] splitedWords;
    private string trimmedContent;
    /// <summary>
    /// True when the trimmed content has more than one space; it is then written word by word,
    /// otherwise character by character.
    /// </summary>
    private bool splitMode;

    public AudioClip[] writeClips;

	// Use this for initialization
	void Start () 
    {
        initWords();
        initTimeLbl();

        SplitOtherContentTextForOtherLanguages();

        initAppovePart();
	}

    private void initAppovePart()
    {
        if (LocalizeManger.IsWideChineseArea())
        {
            allowedCN.SetActive(true);
            allowedOtherLang.SetActive(false);
        }
        else
        {
            allowedCN.SetActive(false);
            allowedOtherLang.SetActive(true);
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    private void initWords()
    {
        foreach (GameObject word in words)
        {
            // Child 0 is the unwritten outline and child 1 the written word; PenClicked shows the
            // outlines.
            GameObject kewerdOff = word.transform.GetChild(0).gameObject;
            GameObject kewerdOn = word.transform.GetChild(1).gameObject;
            kewerdOff.SetActive(false);
            kewerdOn.SetActive(false);
        }

        contentText.text = string.Empty;
    }

    private void initTimeLbl()
    {
        // DayOfWeek counts Sunday as 0, so remain is the number of days since the last Monday:
        // Thursday (4) gives (4+7-1)%7 = 3, and Sunday gives 6.
        int total = (int) System.DateTime.Now.DayOfWeek; 
        int remain = (total + 7 - (int)DayOfWeek.Monday) % 7;
        string format = "yyyy.MM.dd";
        DateTime resignDate = DateTime.Now.AddDays(-remain);
        DateTime enterDate = resignDate.AddYears(-2).AddDays(-1);
        applyTimeText.text = String.Format(LocalizeManger.GetString("CHAPTER_3_3_RESIGN_TIME_OUT"), resignDate.ToString(format));
        inTimeText.text = String.Format(LocalizeManger.GetString("CHAPTER_3_2_RESIGN_TIME_IN"),enterDate.ToString(format));
    }

    public void OutlineClicked(int index)
    {
        // Clicks out of order are ignored.
        if (index == currentIndex)
        {
            GameObject word = words[index];
            GameObject kewerdOff = word.transform.GetChild(0).gameObject;
            GameObject kewerdOn = word.transform.GetChild(1).gameObject;
            kewerdOff.SetActive(false);
            kewerdOn.SetActive(true);
            Image wordBg = kewerdOn.GetComponent<Image>();
            wordBg.color = new Color(1,1,1,0);

            currentIndex ++;

            float total = 1.2f;

            // The word fades in over 2.4 seconds while the pen makes four moves of 0.3 seconds
            // each.
            wordBg.DOFade(1, total * 2);
            PlayWriteEffect();

            Vector3[] targets = new Vector3[5]{ 
            new Vector3(0,24,0),
            new Vector3(-20,-10,0),
            new Vector3(20,8,0),
            new Vector3(-5,-35,0),
            new Vector3(27,-28,0) // end
            };
            

            // Stops any scribble still running from an earlier click.
            DOTween.Kill("PenAnimate");
            Vector3 currentWordPosi = pen.transform.parent.InverseTransformPoint(kewerdOff.transform.position);
            pen.transform.localPosition = currentWordPosi + targets[0];
            

            Sequence seq = DOTween.Sequence();
            for (int i = 1; i < 5; i++)
            {
                seq.Append(pen.transform.DOLocalMove(currentWordPosi + targets[i], total/4));
            }
            // Checks index, which equals currentIndex before the increment, so the event follows
            // the last word's scribble.
            if (index == words.Length - 1)
            {
                seq.AppendCallback(delegate() {
                    MiscUtil.SendFSMEvent(this.gameObject, "ALL_WRITEN");
                });
            }
            seq.SetId("PenAnimate");
            seq.Play();
        }
    }

    public void SplitOtherContentTextForOtherLanguages()
    {
        trimmedContent = LocalizeManger.GetString("CHAPTER_3_4_RESIGN_CONTENT").Trim();
        int count = 0;
        for (int i = 0; i < trimmedContent.Length; i++)
        {
            if (trimmedContent[i] == ' ')
            {
                count++;
            }
        }
        if (count > 1)
        {
            splitedWords = trimmedContent.Split(' ');
            splitMode = true;
        }
        else
        {
            splitMode = false;
        }
    }

    public void ContentTextFrameClicked()
    {
        if (splitMode)
        {
            if (currentIndex >= splitedWords.Length)
            {
                return;
            }
            PlayWriteEffect();
            string s = contentText.text;
            if (currentIndex == 0)
            {
                contentText.text = s + splitedWords[currentIndex];
            }
            else
            {
                contentText.text = s + " " + splitedWords[currentIndex];
            }


            // The event fires on the last piece; later clicks return early.
            if (currentIndex == splitedWords.Length - 1)
            {
                MiscUtil.SendFSMEvent(this.gameObject, "ALL_WRITEN");
            }
            currentIndex ++;
        }
        else
        {
            if (currentIndex >= trimmedContent.Length)
            {
                return;
            }
            PlayWriteEffect();
            contentText.text += trimmedContent[currentIndex];
            
            if (currentIndex == trimmedContent.Length - 1)
            {
                MiscUtil.SendFSMEvent(this.gameObject, "ALL_WRITEN");
            }
            currentIndex ++;
        }


        float wd = contentText.GetComponent<RectTransform>().sizeDelta.x;
        float ht = contentText.GetComponent<RectTransform>().sizeDelta.y;
        float preferWd = contentText.preferredWidth;
        float preferHt = contentText.preferredHeight;
        // Estimates where the text ends. Preferred width modulo frame width approximates the last
        // wrapped line, so 950 in a 400-wide frame gives 150.
        float wdUsed = preferWd%wd;
        float htUsed = preferHt - contentText.fontSize/2;

        Vector3[] targets = new Vector3[5]{ 
            new Vector3(0,24,0),
            new Vector3(-20,-10,0),
            new Vector3(20,8,0),
            new Vector3(-5,-35,0),
            new Vector3(27,-28,0) // end
        };


        DOTween.Kill("PenAnimate");
        Vector3 currentPose = pen.transform.parent.InverseTransformPoint(contentText.transform.position);
        // With a centered pivot, these offsets start from the frame's top-left corner.
        currentPose.x += -wd/2+wdUsed;
        currentPose.y += ht/2-htUsed;

        pen.transform.localPosition = currentPose + targets[0];


        Sequence seq = DOTween.Sequence();
        for (int i = 1; i < 5; i++)
        {
            // Four moves of 0.2 seconds each.
            seq.Append(pen.transform.DOLocalMove(currentPose + targets[i], 0.2f));
        }
       
        seq.SetId("PenAnimate");
        seq.Play();
    }

    public void PenClicked()
    {
        Image image = pen.GetComponent<Image>();
        // The pen stops receiving raycasts, so it can't be clicked again.
        image.raycastTarget = false;

        if (LocalizeManger.IsWideChineseArea())
        {
            foreach (GameObject word in words)
            {
                GameObject kewerdOff = word.transform.GetChild(0).gameObject;
                GameObject kewerdOn = word.transform.GetChild(1).gameObject;
                kewerdOff.SetActive(true);
            }
        }
        else
        {
            contentText.gameObject.SetActive(true);
            contentText.raycastTarget = true;
        }
        
    }

    public void PlayWriteEffect()
    {
        // Integer Random.Range excludes the upper bound, so writeClips needs at least four clips.
        int num = UnityEngine.Random.Range(0, 4);
        AudioManager.instance.PlayEFX(writeClips[num], false);
    }
}
