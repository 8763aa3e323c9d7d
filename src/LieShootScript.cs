#define VERSION_MOBILE

using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using DG.Tweening;

public class LieShootScript : MonoBehaviour {

    public GameObject[] youths;
    public Sprite handsDownSprite;
    public Sprite handsUpSprite;
    public Sprite deadSprite;

    public GameObject bullet;
    private bool bulletFlying;

    public GameObject myTalkBox;

    private bool[] isYouthFallen = new bool[5];
    private float eachDelay = 0.1f;

	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < 5; i++)
        {
            isYouthFallen[i] = false;
        }
        StartCoroutine(YouthHandUp());
	}
	
	// Update is called once per frame
	void Update () 
    {
	    ShowImArtYouth();
        CheckBullet();
	}

    private void ShowImArtYouth()
    {
        #if VERSION_MOBILE
        Step step = GetComponent<Step>();
        AudioClip sAudio = step.subtitleAudioClips[0];
        float length = sAudio.length;
        eachDelay = length/4;
        #endif
    }

    IEnumerator YouthHandUp()
    {
        yield return new WaitForSeconds(eachDelay);

        for (int i = 0; i < 4; i++)
        {
            GameObject youth = youths[i + 1];
            Image image = youth.GetComponent<Image>();
            image.sprite = handsUpSprite;

            TalkBox talkBox = youth.GetComponentInChildren<TalkBox>(true);
            talkBox.gameObject.SetActive(true);
            yield return new WaitForSeconds(eachDelay);
        }
    }

    public void OpenFire()
    {
        bulletFlying = true;
    }

    private void CheckBullet()
    {
        if (!bulletFlying)
        {
            return;
        }

        for (int i = 0; i < 5; i++)
        {
            if (isYouthFallen[i])
            {
                continue;
            }

            GameObject go = youths[i];
            RectTransform rect = go.GetComponent<RectTransform>();
            Vector3 localPoint = rect.InverseTransformPoint(bullet.transform.position);

            if (localPoint.x < 0)
            {
                isYouthFallen[i] = true;
                TalkBox tb = go.GetComponentInChildren<TalkBox>(true);
                if (tb != null)
                {
                    tb.gameObject.SetActive(false);
                }
                Image img = go.GetComponent<Image>();
                if (i != 0)
                {
                    img.sprite = deadSprite;
                }

                Sequence seq = DOTween.Sequence();
                seq.Append(go.transform.DOLocalRotate(new Vector3(0, 0, 80), 0.6f).SetEase(Ease.Linear));
                if (i == 0)
                {
                    bulletFlying = false;
                    seq.AppendCallback(delegate() {
                        this.myTalkBox.SetActive(true);
                    });
                    bullet.GetComponent<Image>().color = new Color(0,0,0,0);
                }
                seq.Play();
            }
        }
    }
}
