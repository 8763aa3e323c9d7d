/*
 * Runs a metro-platform scene in which the player must be dragged aside as passengers leave the
 * train. LetPassengersOut sends the passengers walking and, 0.4 s later, locks dragging and
 * branches on whether DragSucceeded was called. On success it sends a win event to the step;
 * otherwise it plays a fall animation with sounds, a shoe mark and the restart button.
 * PassengersBack returns the passengers, undoes the fall and re-enables dragging, and the
 * train-arrival sound is timed from the step's first two subtitle clips.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Chapter2_2Manager.
/// </summary>
public class Chapter2_2Manager : ChapterBaseManager
{
    public GameObject outPassengers;
    public GameObject upMost;
    public GameObject relaUpMost;
    public GameObject player;
    public GameObject shoeMark;
    public GameObject passengers;

    public GameObject promptFinger;

    public Sprite downSprite;
    public Sprite originalSprite;

    public Step step;

    public AudioClip metroInClip;

    public Button restartBtn;

    /// <summary>
    /// Kept so PassengersBack can stop the outward move before bringing the passengers back.
    /// </summary>
    Tweener passengersOutAction;
    bool canDrag;

    // push passengers to el facing left
    bool dragSucceeded;

    public Player2_2Drag dragScript;

    /// <summary>
    /// Incremented on each failed attempt; CheckIfNeedShowPrompt shows the finger from the third
    /// failure on.
    /// </summary>
    int failCount;

    bool everPlayFailSubtitle;

    bool everPlayBoo;

    /// <summary>
    /// Seconds the train takes to arrive; GetTrainInDelay subtracts this from the subtitle time.
    /// </summary>
    public float trainInDt = 8;
    public float waitBetween = 1;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        base.Start();

        // start play metroInSFX
        PlayMetroInSFX();

        // set waitBetween
        InitWaitBetween();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void LetPassengersOut()
    {
        for (var i = 0; i < outPassengers.transform.childCount; ++i)
        {
            Transform cTrans = outPassengers.transform.GetChild(i);
            MiscUtil.SendFSMEvent(cTrans.gameObject, "BEGIN_WALK");
        }

        outPassengers.transform.parent = relaUpMost.transform;
        // Moves 900 units down over 12 s, which is 75 units per second; PassengersBack's return
        // duration is derived from this speed.
        passengersOutAction = outPassengers.transform.DOLocalMoveY(-900, 12).SetEase(Ease.Linear);

        StartCoroutine(MiscUtil.DelaySeconds(
            0.4f,
            delegate()
            {
                dragScript.canDrag = false;

                // Decided 0.4 s after the passengers start, with dragging already disabled, so the
                // result can no longer change.
                if (dragSucceeded)
                {
                    player.transform.parent = relaUpMost.transform;
                    outPassengers.transform.parent = upMost.transform;
                    MiscUtil.SendFSMEvent(step.gameObject, "PLAYER_WIN");
                }
                else
                {
                    player.GetComponent<Image>().sprite = downSprite;

                    AudioManager.instance.PlayEFX("Hit", true);
                    AudioManager.instance.PlayEFX("Boos", true);

                    everPlayBoo = true;

                    failCount++;

                    Sequence S = DOTween.Sequence();
                    S.Append(player.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.8f))
                        .AppendCallback(delegate()
                        {
                            // The fail subtitle plays only on the first failure.
                            if (!everPlayFailSubtitle)
                            {
                                step.PlayNextSubtitleAudioClip();
                                everPlayFailSubtitle = true;
                            }

                            player.transform.parent = relaUpMost.transform;
                            outPassengers.transform.parent = upMost.transform;
                        })
                        .AppendInterval(1f)
                        .AppendCallback(delegate()
                        {
                            shoeMark.SetActive(true);

                            shoeMark.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0);
                            shoeMark.GetComponent<Image>().DOFade(1.0f, 1.5f);
                        })
                        .AppendInterval(1f)
                        .AppendCallback(delegate()
                        {
                            restartBtn.gameObject.SetActive(true);
                        });
                    S.Play();
                }
            }));
    }

    public void DragSucceeded()
    {
        dragSucceeded = true;
    }

    public void PassengersBack()
    {
        // need to cache passengers's posi
        if (passengersOutAction != null)
        {
            passengersOutAction.Kill();
        }

        // accurate calc
        Vector3 es = passengers.GetComponent<RectTransform>().InverseTransformPoint(outPassengers.transform.position);
        // Offset that brings outPassengers back to local y -37 in the passengers' space.
        float dt = -37 - es.y;

        // The return runs at five times the outward speed of 75 units per second, so a 450-unit
        // return takes 450 / 900 * 12 / 5 = 1.2 s.
        float calcedDt = Mathf.Abs(dt) / 900 * 12 / 5;

        Sequence S = DOTween.Sequence();
        S.Append(outPassengers.transform.DOLocalMoveY(dt, calcedDt).SetEase(Ease.Linear).SetRelative())
            .AppendCallback(delegate()
            {
                for (var i = 0; i < outPassengers.transform.childCount; ++i)
                {
                    Transform cTrans = outPassengers.transform.GetChild(i);
                    MiscUtil.SendFSMEvent(cTrans.gameObject, "STOP");
                }

                shoeMark.SetActive(false);

                player.transform.parent = upMost.transform;
                // Restores the starting hierarchy and sprite before the player is rotated upright
                // again.
                outPassengers.transform.parent = passengers.transform;
                player.GetComponent<Image>().sprite = originalSprite;
            })
            .Append(player.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.8f))
            .AppendCallback(delegate()
            {
                dragScript.canDrag = true;

                MiscUtil.SendFSMEvent(step.gameObject, "RESTART_CLOSE_DOOR");

                step.SmartHideSubtitleForIndex(2, 1.5f);
            });

        S.Play();
    }

    /// <summary>
    /// Delay before the train starts arriving, so that arrival ends after the first two subtitle
    /// clips plus waitBetween. Example: clips of 5 s and 4 s with waitBetween 1 and trainInDt 8
    /// give 10 - 8 = 2 s. Shorter clips clamp the result to 0.
    /// </summary>
    public float GetTrainInDelay()
    {
        float waitTime;

        // now as waitBetween at end
        float tDt = step.subtitleAudioClips[0].length + step.subtitleAudioClips[1].length + waitBetween;

        waitTime = tDt - trainInDt;
        waitTime = Mathf.Max(0, waitTime);

        return waitTime;
    }

    /// <summary>
    /// Writes the inspector value into the waitBetween variable of the FsmSubtitle FSM, so
    /// PlayMaker and GetTrainInDelay use the same gap.
    /// </summary>
    void InitWaitBetween()
    {
        PlayMakerFSM subitleFSM = MiscUtil.GetFSMByName(step.gameObject, "FsmSubtitle");

        subitleFSM.Fsm.GetFsmFloat("waitBetween").Value = waitBetween;
    }

    /// <summary>
    /// Plays the arrival sound after delay + trainInDt - 8 seconds, never negative; with trainInDt
    /// 8 and the 2 s example above, it plays at 2 s.
    /// </summary>
    void PlayMetroInSFX()
    {
        // time between train coming and train in, it is same time for subtitle audio clips before door open (see subtitleWaitBetween in PlayMaker)
        float tDt = GetTrainInDelay() + trainInDt;

        // minus fix dt to sync sfx with subtitle
        tDt -= 8;
        tDt = Mathf.Max(0, tDt);

        StartCoroutine(MiscUtil.DelaySeconds(
            tDt,
            delegate()
            {
                AudioManager.instance.efxSource.PlayOneShot(metroInClip);
            }));
    }

    /// <summary>
    /// Shows and animates the prompt finger once three or more attempts have failed.
    /// </summary>
    public void CheckIfNeedShowPrompt()
    {
        if (failCount >= 3)
        {
            promptFinger.SetActive(true);

            MiscUtil.SendFSMEvent(promptFinger, "MOVE_RIGHT");
        }
    }
}
