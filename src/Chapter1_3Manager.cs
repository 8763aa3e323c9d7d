/*
 * Runs a side-scrolling level: it wires player and subtitle-step events to handlers, spawns
 * students that walk in from each door in an endless loop, and respawns the player at a save point
 * after death. Awake collects the doors and the save points, sorts the save points left to right,
 * and links the player controller back to this manager. Start subscribes to the events, records
 * the starting positions of part3 and unknownBrick, then enables control and starts the student
 * spawning. PlayerDead relies on those recorded positions and on the sorted save-point list.
 * PlayerJumped toggles part3 between two spots, and the part3Moved flag is cleared again on
 * respawn.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Chapter1_3Manager : ChapterBaseManager
{
    public GameObject player;
    public GameObject part3;
    // if part3 should be moved (false: does not move right; true: -4)
    bool part3Moved;
    /// <summary>
    /// Captured in Start so PlayerDead can put part3 back after PlayerJumped has shifted it.
    /// </summary>
    Vector3 orignalPart3Posi;
    public GameObject unknownBrick;
    /// <summary>
    /// Captured in Start; PlayerDead puts the brick back here and reactivates it.
    /// </summary>
    Vector3 orignalUnknownBrickPosi;

    public GameObject btns;

    public GameObject pcBtns;

    // student related
    public GameObject studentPrefab;
    public GameObject studentLayer;

    /// <summary>
    /// Every object tagged Door; each one drives its own endless student spawn loop through
    /// GenerateStudent.
    /// </summary>
    GameObject[] doors;
    // save points in 1-3 (read from scene)
    List<GameObject> savePoints;

    // game control related
    [HideInInspector]
    public PlayerController playerController;
    /// <summary>
    /// The Step on steps[0]; its subtitle events are handled here and FSM events are sent to it.
    /// </summary>
    Step step;

    /// <summary>
    /// Set by FirstMove; while it is false, finishing subtitle 0 on a non-mobile platform shows
    /// pcBtns.
    /// </summary>
    bool everMoved;

    #region main functions

    void Awake()
    {
        // init
        base.Awake();

        doors = GameObject.FindGameObjectsWithTag("Door");
        savePoints = new List<GameObject>(GameObject.FindGameObjectsWithTag("SavePoint"));
        // Sorting by x makes savePoints[0] to savePoints[3] run left to right, which the threshold
        // chain in PlayerDead depends on.
        savePoints.Sort(delegate(GameObject a, GameObject b)
        {
            return a.transform.position.x.CompareTo(b.transform.position.x);
        });

        playerController = player.GetComponent<PlayerController>();
        playerController.chapterManager = this;
    }


    void Start()
    {
        base.Start();

        player.GetComponent<PlayerController>().playerJumped += PlayerJumped;
        player.GetComponent<PlayerController>().playerDead += PlayerDead;
        player.GetComponent<PlayerController>().playerIntoAuto += PlayerIntoAuto;
        player.GetComponent<PlayerController>().playerReachEnd += PlayerReachEnd;

        // Only the first step is used; the three subtitle handlers are attached to it here, while
        // PlayerIntoAuto and PlayerReachEnd look it up again from steps[0].
        step = steps[0].GetComponent<Step>();
        step.subtitleReadFinished += SubtitleReadFinished;
        step.subtitleProcessFinished += StepProcessFinished;
        step.subtitleReadStarted += SubtitleReadStarted;

        // init
        orignalPart3Posi = part3.transform.position;

        orignalUnknownBrickPosi = unknownBrick.transform.position;

        btns.SetActive(false);
        pcBtns.SetActive(false);

        AudioManager.instance.PlayBGM("ChopinOp9No2");
        AudioManager.instance.musicSource.loop = true;

        // InitControl reads step.subtitle, so it has to run after step is assigned above.
        InitControl();
        GenerateStudentByDoors();
    }


    // Update is called once per frame
    void Update()
    {
    }

    #endregion // main functions


    void GenerateStudentByDoors()
    {
        foreach (var door in doors)
        {
            GenerateStudent(door);
        }
    }

    public void FirstMove()
    {
        everMoved = true;
        MiscUtil.SendFSMEvent(step, "FIRST_MOVE");
    }

    /// <summary>
    /// Spawns one student to one side of the door, walks it to the door's x while fading it in and
    /// out, destroys it on arrival, and schedules the next student for the same door, so each door
    /// spawns forever. Example: dt = 8 and everEnter true give direction -1, a start 8 units right
    /// of the door, an x scale of -0.8 and a 4.8 second walk.
    /// </summary>
    void GenerateStudent(GameObject door)
    {
        // this is fixed, but x is diff for doors
        float initY = door.transform.position.x;

        // outside canvas
        GameObject student = GameObject.Instantiate(studentPrefab) as GameObject;
        student.transform.parent = studentLayer.transform;

        bool everEnter = MiscUtil.RandomBool();
        float direction = 1;
        if (everEnter)
        {
            direction = -1;
        }

        Vector3 posi = new Vector3(0, -2.27f, -3);
        float dt = Random.Range(7.0f, 9.0f);

        posi.x = initY + dt * (-direction);
        student.transform.position = posi;

        // flip
        Vector3 lScale = student.transform.localScale;
        // The sign of the x scale follows direction, so the sprite is mirrored horizontally when
        // direction is -1.
        lScale.x = 0.8f * direction;
        lScale.y = 0.8f;
        student.transform.localScale = lScale;

        Color c = student.GetComponent<SpriteRenderer>().color;
        // Starts fully transparent; S2 fades it in.
        c.a = 0;
        student.GetComponent<SpriteRenderer>().color = c;

        float walkDt = 6 * dt / 10;
        float fadeInDt = 1;
        float fadeOutDt = 1;

        Sequence S1 = DOTween.Sequence();
        S1.Append(
            student.transform.DOMoveX(
                initY,
                walkDt,
                false
            ).SetEase(AnimationCurve.Linear(0f, 0f, 1f, 1f))
        ).AppendCallback(delegate
        {
            Destroy(student);
        });
        S1.Play();

        // fade in fade out
        Sequence S2 = DOTween.Sequence();
        // Fades in over 1 s, holds, then fades out while shrinking from 0.8 to 0.5 scale over the
        // last second, so S2 lasts walkDt, which is at least 4.2 s since dt is at least 7.
        S2.Append(student.GetComponent<SpriteRenderer>().DOFade(1, fadeInDt)).
            AppendInterval(walkDt - fadeInDt - fadeOutDt).
            Append(student.GetComponent<SpriteRenderer>().DOFade(0, fadeOutDt)).
            Join(student.transform.DOScale(student.transform.localScale * 0.5f / 0.8f, fadeOutDt));
        S2.Play();

        // Each call queues the next student for the same door 0.5 to 1.5 s later, whether or not
        // this student has finished walking.
        StartCoroutine(MiscUtil.DelaySeconds(
                UnityEngine.Random.Range(0.5f, 1.5f),
                delegate()
                {
                    GenerateStudent(door);
                }
            )
        );
    }

    void SubtitleReadStarted(int index)
    {
        if (index == 7)
        {
        }
    }


    #region init control
    /// <summary>
    /// Enables player control; on mobile it also shows the on-screen buttons and raises the
    /// subtitle to local y 190.
    /// </summary>
    void InitControl()
    {
        playerController.canControl = true;


        if (MiscUtil.IsMobilePlatform())
        {
            btns.SetActive(true);
            step.subtitle.transform.localPosition = new Vector3(0, 190, 0);
        }
        else
        {
        }
    }
    #endregion init control

    #region event

    /// <summary>
    /// Desktop hint buttons appear after the first subtitle only if the player has not moved yet.
    /// </summary>
    void SubtitleReadFinished(int index)
    {
        if (index == 0 && !MiscUtil.IsMobilePlatform() && !everMoved)
        {
            pcBtns.SetActive(true);
        }
    }

    /// <summary>
    /// Finishing subtitle 6 rings the class bell and, on mobile, hides the on-screen buttons.
    /// </summary>
    void StepProcessFinished(int index)
    {
        if (index == 7)
        {
        }
        else if (index == 6)
        {
            AudioManager.instance.PlayEFX("ClassBell", false);

            if (MiscUtil.IsMobilePlatform())
            {
                btns.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays subtitle 7 when the player enters automatic mode; PlayerReachEnd later finishes that
    /// same index.
    /// </summary>
    void PlayerIntoAuto()
    {
        Step scriptStep = steps[0].GetComponent<Step>();

        scriptStep.PlaySubtitleAtIndex(7);
    }

    void PlayerReachEnd()
    {
        Step scriptStep = steps[0].GetComponent<Step>();

        scriptStep.FinishedSubtitleScriptAtIndex(7);
    }

    /// <summary>
    /// Picks the first save point whose x plus 10 is still ahead of the player, resets the
    /// obstacles tied to that stretch, and places the player there at height 2. Gravity is turned
    /// off and velocity zeroed, then the sprite flickers twice over 1.6 s before isDead is cleared
    /// and gravity restored. Example: with save points at 0, 30, 60 and 90, dying at x = 65 gives
    /// 60 and resets part3. Beyond the last threshold saveX stays 0.
    /// </summary>
    void PlayerDead()
    {
        // respawn a little from save point
        float x = player.transform.position.x;
        float z = player.transform.position.z;

        float saveX = 0;

        if (x < savePoints[0].transform.position.x + 10)
        {
            saveX = savePoints[0].transform.position.x;
        }
        else if (x < savePoints[1].transform.position.x + 10)
        {
            saveX = savePoints[1].transform.position.x;
        }
        else if (x < savePoints[2].transform.position.x + 10)
        {
            saveX = savePoints[2].transform.position.x;

            // respawn part 3
            part3Moved = false;
            // Clearing part3Moved together with the position makes the next PlayerJumped toggle
            // move part3 right again.
            part3.transform.position = orignalPart3Posi;
        }
        else if (x < savePoints[3].transform.position.x + 10)
        {
            // respawn unknown brick
            if (unknownBrick)
            {
                unknownBrick.SetActive(true);
                unknownBrick.transform.position = orignalUnknownBrickPosi;

                // hide colider
                unknownBrick.GetComponent<SpriteRenderer>().enabled = false;
            }

            // The controller's knock counter is reset together with the brick.
            player.GetComponent<PlayerController>().knockCount = 0;

            saveX = savePoints[3].transform.position.x;
        }

        // Used as the respawn height y, not as a duration.
        int respawnDt = 2;
        Vector3 newPoint = new Vector3(saveX, respawnDt, z);

        player.transform.position = newPoint;


        // cache, prepare for transform
        float originalGravity = player.GetComponent<Rigidbody2D>().gravityScale;

        // Zero gravity and zero velocity keep the player hovering at the respawn point during the
        // flicker.
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        player.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);

        // flicker effect is not placed in FSM so that can just reset player without restarting game
        Sequence S = DOTween.Sequence();
        S.Append(player.GetComponent<SpriteRenderer>()
            .DOFade(0.0f, 0.4f))
            .Append(player.GetComponent<SpriteRenderer>()
            .DOFade(1.0f, 0.4f))
            .Append(player.GetComponent<SpriteRenderer>()
            .DOFade(0.0f, 0.4f))
            .Append(player.GetComponent<SpriteRenderer>()
            .DOFade(1.0f, 0.4f))
            .AppendCallback(delegate()
            {
                // Runs only after the flicker ends, restoring the gravity value cached before it
                // was zeroed.
                player.GetComponent<PlayerController>().isDead = false;

                player.GetComponent<Rigidbody2D>().gravityScale = originalGravity;
            });
    }

    /// <summary>
    /// Each jump with x strictly between 19 and 23 shifts part3 by 4 local units, right when
    /// part3Moved is false and left when it is true, then flips the flag, so jumps alternate part3
    /// between two spots.
    /// </summary>
    void PlayerJumped()
    {
        // if at the number 3, the part 3 need to move
        // unknownBrick parameter must be set precisely

        if (player.transform.position.x > 19 && player.transform.position.x < 23)
        {
            // move if did not
            float param = 1;

            if (part3Moved)
            {
                param = -1;
            }

            // move part3 right
            part3.transform.DOLocalMoveX(4 * param, 0.5f, false).SetRelative();

            part3Moved = !part3Moved;
        }
    }

    #endregion // event

}
