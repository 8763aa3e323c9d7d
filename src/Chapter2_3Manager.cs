/*
 * Runs a train-ride scene: background buildings scroll past in a loop with a repeating track sound
 * until a stop is requested. Then a building eases to rest, step receives TRAIN_STOPPED and the
 * loop ends. isRunning is shared by the scroll and the sound loop: the scroll sets it and the stop
 * clears it, which ends the sound loop at its next tick. After a stop, the next scroll reuses the
 * stopped building and clears away the outside passengers. The class also counts passengers
 * walking out to raise step events, and plays a short detour when a wrong seat circle is pressed.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Chapter2_3Manager.
/// </summary>
public class Chapter2_3Manager : ChapterBaseManager
{
    public AudioSource trackHit;

    bool isRunning;
    /// <summary>
    /// Starts at -1 so that the first increment selects index 0.
    /// </summary>
    int currentOutsideBuildingIndex = -1;
    // for show
    public GameObject[] outsideBuildings;
    public GameObject canvasGuiHeight;

    public GameObject step;

    public GameObject outsidePassengers;

    public GameObject sitCircles;

    public GameObject player;

    public GameObject mostLeftPassenger;
    public GameObject mostRightPassenger;

    public GameObject promptFinger;

    public GameObject baiduBuilding;

    /// <summary>
    /// Width of the canvas reference rect, read in Awake and used to size the scroll distances.
    /// </summary>
    float screenWidth;

    bool needStopOutsideBuildingScroll;

    /// <summary>
    /// Set when a building stops; the next scroll keeps the same index and drives that building off
    /// screen instead of resetting it.
    /// </summary>
    bool justStopped;

    public AudioClip strangeClip1;
    public AudioClip strangeClip2;

    // set by PlayMaker
    public bool isBaiduStop;
    /// <summary>
    /// Counted per wave; PassengerOut raises an event at exactly 3 for the first wave and at
    /// exactly 2 for the second.
    /// </summary>
    int walkOutCount1;
    int walkOutCount2;

    bool lastClickedRightSit;

    public bool isCirclePress2;

    void Awake()
    {
        base.Awake();

        screenWidth = canvasGuiHeight.GetComponent<RectTransform>().sizeDelta.x;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        base.Start();

        // play bgm
        AudioManager.instance.PlayBGM("Waltz");
        AudioManager.instance.musicSource.loop = true;

        BeginOutsideBuildingScroll();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void BeginTrackHitLoop()
    {
        if (isRunning)
        {
            return;
        }

        // When called from BeginOutsideBuildingScroll, isRunning is still false here and only
        // becomes true afterwards, so the first tick 3 s later sees it set.
        InnerTrackHitLoop();
    }

    /// <summary>
    /// Every 3 s it plays trackHit at a random pitch from 1 to 1.5 and schedules itself again; once
    /// isRunning is false, the chain ends at the next tick without playing.
    /// </summary>
    void InnerTrackHitLoop()
    {
        StartCoroutine(MiscUtil.DelaySeconds(
            3,
            delegate()
            {
                if (!isRunning)
                {
                    return;
                }

                trackHit.pitch = UnityEngine.Random.Range(1f, 1.5f);
                trackHit.Play();

                InnerTrackHitLoop();

            }));
    }

    public void StopTrackHitLoop()
    {
        isRunning = false;
    }

    public void BeginOutsideBuildingScroll()
    {
        // prevent twice begin
        if (isRunning)
        {
            return;
        }

        BeginTrackHitLoop();
        InnerOutsideBuildingScroll();

        isRunning = true;
    }

    public void InnerOutsideBuildingScroll()
    {
        // change index to another
        if (!justStopped)
        {
            currentOutsideBuildingIndex++;
        }

        // Wraps the index; for example, with 4 buildings index 4 becomes 0.
        currentOutsideBuildingIndex = currentOutsideBuildingIndex % outsideBuildings.Length;
        GameObject building = outsideBuildings[currentOutsideBuildingIndex];

        if (isBaiduStop)
        {
            building = baiduBuilding;
        }

        RectTransform rect = building.GetComponent<RectTransform>();

        // reset
        Vector2 origPosi = rect.anchoredPosition;
        // The reset x is 10; for the baidu building, which has a left-bottom pivot, half its width
        // is added, so a 400-wide rect gives 210.
        origPosi.x = 10;

        // bd_building's pivot is left bottom
        if (isBaiduStop)
        {
            origPosi.x = 10 + rect.sizeDelta.x / 2;
        }

        // Travel distance covers the screen width, the building's own width and a 100-unit margin,
        // done linearly in 3 s.
        float dt = screenWidth + rect.sizeDelta.x + 100;
        float last = 3;
        float stayDt = 1;

        Sequence S = DOTween.Sequence();

        // Normal pass: it scrolls, waits stayDt, then calls itself again after 0.1 s, so the loop
        // runs until a stop is requested.
        if (!needStopOutsideBuildingScroll)
        {
            // Right after a stop, the building leaves from where it rested with an accelerating
            // ease, and the outside passengers slide left by 1.3 screen widths and are then
            // destroyed.
            if (justStopped)
            {
                justStopped = false;

                S.Append(building.transform.DOLocalMoveX(-rect.sizeDelta.x - screenWidth / 2 - 100, last).SetEase(Ease.InSine));

                // passengers
                Sequence S1 = DOTween.Sequence();
                S1.Append(outsidePassengers.transform
                    .DOLocalMoveX(-screenWidth * 1.3f, last)
                    .SetRelative()
                    .SetEase(Ease.InSine)
                );
                S1.AppendCallback(delegate()
                {
                    foreach (Transform child in outsidePassengers.transform)
                    {
                        Destroy(child.gameObject);
                    }
                });
                S1.Play();
            }
            else
            {
                rect.anchoredPosition = origPosi;

                S.Append(building.transform.DOLocalMoveX(-dt, last).SetEase(Ease.Linear).SetRelative());
            }

            S.AppendInterval(stayDt).AppendCallback(delegate()
            {
                StartCoroutine(MiscUtil.DelaySeconds(0.1f, delegate()
                {
                    InnerOutsideBuildingScroll();
                }));

            });
        }
        else if (needStopOutsideBuildingScroll)
        {
            // reset
            needStopOutsideBuildingScroll = false;
            rect.anchoredPosition = origPosi;

            // For the baidu stop the ease takes 6 s instead of 3, and the background music fades
            // out over the same time and then stops.
            if (isBaiduStop)
            {
                // slower
                last *= 2;

                // bgm fadeout
                AudioManager.instance.FadeBGM(last, delegate()
                {
                    AudioManager.instance.musicSource.Stop();
                }, true, 0f);
            }

            // Final local x: 54 for the baidu building, -100 for the others.
            float fixDt = isBaiduStop ? 54 : -100;

            S.Append(building.transform
                .DOLocalMoveX(fixDt, last)
                .SetEase(Ease.OutSine)
            ).AppendCallback(delegate()
            {
                // Marks the stop, so the next InnerOutsideBuildingScroll keeps the same index and
                // runs the departure branch; clearing isRunning lets BeginOutsideBuildingScroll
                // start again.
                justStopped = true;
                isRunning = false;

                MiscUtil.SendFSMEvent(step, "TRAIN_STOPPED");

                StopTrackHitLoop();
            });
        }

        S.Play();
    }

    /// <summary>
    /// Only sets a flag; the stop takes effect the next time the current chain calls
    /// InnerOutsideBuildingScroll.
    /// </summary>
    public void StopOutsideBuildingScroll()
    {
        needStopOutsideBuildingScroll = true;
    }

    public void PassengerOut(bool isFirstTime)
    {
        if (isFirstTime)
        {
            walkOutCount1++;

            if (walkOutCount1 == 3)
            {
                MiscUtil.SendFSMEvent(step, "PASSENGERS_WALKED_OUT_1");
            }
        }
        else
        {
            walkOutCount2++;

            if (walkOutCount2 == 2)
            {
                MiscUtil.SendFSMEvent(step, "PASSENGERS_WALKED_OUT_2");
            }
        }
    }

    /// <summary>
    /// Plays a wrong-seat detour. The player walks to the circle on the chosen side at x ±172 while
    /// shrinking, and the passenger on that side steps to ±243 1.5 s in. A sound plays, both
    /// return, and the circles fade back with the finger placed over the opposite circle.
    /// </summary>
    public void SitCircleErrorPress(bool isRight)
    {
        // reset when press throught 2nd button
        if (isCirclePress2)
        {
            return;
        }

        // Stored in a field so that the final callback can place the finger on the opposite side.
        lastClickedRightSit = isRight;

        // save posi
        Vector3 playerOriginalLocalPosition = player.transform.localPosition;
        Vector3 playerOriginalLocalScale = player.transform.localScale;

        float playerWalkX = 172;
        if (!isRight)
        {
            playerWalkX *= -1;
        }

        float playerSayWhereX = 243;
        if (!isRight)
        {
            playerSayWhereX *= -1;
        }

        // save posi
        GameObject curPassenger = isRight ? mostRightPassenger : mostLeftPassenger;
        Vector3 curPassengerOriginalPosi = curPassenger.transform.localPosition;

        // walk to circle
        float playerWalkDt = 2;

        // hide btns
        sitCircles.SetActive(false);
        promptFinger.SetActive(false);

        Sequence S = DOTween.Sequence();
        MiscUtil.SendFSMEvent(player, "BEGIN_WALK");

        S
            .Append(player.transform.DOLocalMove(new Vector3(playerWalkX, -262, 0), playerWalkDt).SetEase(Ease.Linear))
            .Join(player.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), playerWalkDt))
            .AppendCallback(delegate()
            {
                MiscUtil.SendFSMEvent(player, "STOP");
            })
            .AppendInterval(0.4f)
            .AppendCallback(delegate()
            {
                MiscUtil.SendFSMEvent(player, "BEGIN_SWEAT");

                AudioClip cc = isRight ? strangeClip1 : strangeClip2;
                AudioManager.instance.PlayEFX(cc, false);
            })
            .AppendInterval(2.5f)
            .Append(player.transform.DOLocalMove(playerOriginalLocalPosition, playerWalkDt / 2).SetEase(Ease.Linear))
            .Join(player.transform.DOScale(playerOriginalLocalScale, playerWalkDt / 2))
            .Join(curPassenger.transform.DOLocalMove(curPassengerOriginalPosi, 0.3f))
            .AppendCallback(delegate()
            {
                sitCircles.SetActive(true);

                sitCircles.GetComponent<CanvasGroup>().alpha = 0;
            })
            .Append(sitCircles.GetComponent<CanvasGroup>().DOFade(1, 0.8f)).AppendCallback(delegate()
        {
            promptFinger.SetActive(true);

            Vector3 showPosi = promptFinger.transform.localPosition;
            showPosi.x = lastClickedRightSit ? -172 : 172;
            promptFinger.transform.localPosition = showPosi;

            MiscUtil.SendFSMEvent(promptFinger, "BEGIN_PROMPT");
        });
        S.Play();

        Sequence S2 = DOTween.Sequence();
        // A separate sequence lets the passenger move during the player's walk, 1.5 s into the 2 s
        // walk.
        S2.AppendInterval(playerWalkDt * 3 / 4);

        S2.Append(curPassenger.transform.DOLocalMoveX(playerSayWhereX, 0.3f));
        S2.Play();
    }
}
