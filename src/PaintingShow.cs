/*
 * Drives a painting scene: eggs are thrown at anchors, splatters are wiped by clicking, and
 * avatars flip to reveal art-type labels. ThrowEggs schedules one egg per aim anchor, 0.6 s apart,
 * with a DOTween sequence. Each egg starts off to one side and its "FSM" gets a target, a spin and
 * THROW. EggHit and EggClicked count reports from the eggs: the fifth hit shows the bell, and the
 * first and fifth clicks send ONE_EGG_CLICKED and BLOT_CLEAR. FlipAvatars collapses nine avatars
 * in turn while their labels, squashed in Start, widen.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class PaintingShow : MonoBehaviour
{

    /// <summary>
    /// Hits and clicks are compared to this with equality, so the bell and BLOT_CLEAR fire once, on
    /// exactly the fifth event.
    /// </summary>
    private const int EGG_MAX_COUNT = 5;

    public GameObject[] aimAnchors;

    public GameObject eggPrefab;

    public GameObject eggLayer;

    public GameObject yAnchor;

    public AudioClip throwClip;

    public AudioClip clearClip;

    public GameObject shinePrefab;

    public GameObject shineLayer;

    public Chapter4_1Manager chapterManater;

    public GameObject[] coloredAvatars;

    public GameObject[] artTypeTexts;

    private int eggHitCount;

    private int eggClickedCount;

    // Use this for initialization
    void Start()
    {
        InitArtTypeTexts();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Labels start at x scale 0 so FlipAvatars can grow them to 1.
    /// </summary>
    private void InitArtTypeTexts()
    {
        foreach (GameObject t in artTypeTexts)
        {
            Vector3 s = t.transform.localScale;
            s.x = 0;
            t.transform.localScale = s;
        }
    }

    public void ThrowEggs()
    {
        Sequence seq = DOTween.Sequence();
        float throwOneWait = 0.6f;

        for (int i = 0; i < aimAnchors.Length; i++)
        {
            // Copies the loop variable so each callback keeps its own anchor index.
            int tempI = i;
            seq.AppendCallback(() =>
            {
                GenerateEgg(tempI);
            });
            seq.AppendInterval(throwOneWait);
        }
        seq.Play();
        // The throw sound plays once when scheduling starts, not once per egg.
        AudioManager.instance.PlayEFX(throwClip,true);
       
    }

    private void GenerateEgg(int i)
    {
        GameObject aimAnchorGo = aimAnchors[i];

        GameObject eggGo = Instantiate(eggPrefab);
        eggGo.transform.parent = eggLayer.transform;

        eggGo.transform.localScale = Vector3.one;

        // The egg takes the anchor's world x and the shared yAnchor's world y.
        Vector3 pos = eggGo.transform.position;

        pos.x = aimAnchorGo.transform.position.x;
        pos.y = yAnchor.transform.position.y;

        eggGo.transform.position = pos;


        Vector3 localPos = eggGo.transform.localPosition;

        // It is then pushed 400 local units further from the layer centre, so it starts off to the
        // left or right. For example, local x -120 becomes -520.
        if (localPos.x < 0)
        {
            localPos.x -= 400;
            Debug.Log("1");
        }
        else
        {
            localPos.x += 400;
            Debug.Log("2");
        }

        eggGo.transform.localPosition = localPos;

        Fsm fsm = MiscUtil.GetFSMByName(eggGo, "FSM").Fsm;

        fsm.GetFsmVector3("posi").Value = aimAnchorGo.transform.position;
        // The spin sign follows the side: -760 on the left, 760 on the right.
        fsm.GetFsmVector3("rt").Value = new Vector3(0, 0, localPos.x < 0 ? -760f : 760f);

        // needPlayHit is set only for eggs starting on the right.
        if (localPos.x > 0)
        {
            fsm.GetFsmBool("needPlayHit").Value = true;
        }


        fsm.Event("THROW");
        return;
    }

    private void ShowShine(GameObject anchorGo)
    {
        GameObject go = Instantiate(shinePrefab, shineLayer.transform) as GameObject;
        go.transform.localScale = Vector3.one;
        go.transform.position = anchorGo.transform.position;
    }

    public void EggHit(EggScript egg)
    {
        eggHitCount++;

        if (eggHitCount == EGG_MAX_COUNT)
        {
            chapterManater.ShowBell();
        }
    }

    public void EggClicked(EggScript egg)
    {

        ShowShine(egg.blot);

        eggClickedCount++;

        if (eggClickedCount == 1)
        {
            MiscUtil.SendFSMEvent(gameObject, "ONE_EGG_CLICKED");
        }

        if (eggClickedCount == EGG_MAX_COUNT)
        {
            MiscUtil.SendFSMEvent(gameObject, "BLOT_CLEAR");
        }

        AudioManager.instance.PlayEFX(clearClip, true);

        // Clicked eggs fade over 0.5 s but are not destroyed.
        egg.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
    }

    public void FlipAvatars()
    {

        Sequence seq = DOTween.Sequence();

        float wait = 4f;
        // Nine flips start 4/9 s apart. Each shrinks its avatar to zero width in 0.5 s, then
        // widens its label in 0.5 s. Both arrays need at least nine entries.
        float waitOne = wait / 9;

        for (int i = 0; i < 9; i++)
        {
            int tempI = i;
            seq.AppendCallback(() =>
            {
                Sequence seq2 = DOTween.Sequence();
                seq2.Append(coloredAvatars[tempI].transform.DOScaleX(0, 0.5f));
                seq2.Append(artTypeTexts[tempI].transform.DOScaleX(1, 0.5f));
                // Only index 8 ends with ALL_FLIPPED and a SHAKE on its label, about 3.56 + 1 =
                // 4.56 s after the start.
                if (tempI == 8)
                {

                    seq2.AppendCallback(()=> {
                        MiscUtil.SendFSMEvent(gameObject, "ALL_FLIPPED");
                        MiscUtil.SendFSMEvent(artTypeTexts[tempI], "SHAKE");
                    });


                }
                seq2.Play();
            });
            seq.AppendInterval(waitOne);
        }

        seq.Play();
    }
}
