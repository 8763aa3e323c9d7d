/*
 * Lets the player rotate a record-player stylus arm by dragging, in two modes. OnBeginDrag records
 * the start angle: the arm's z in mode 1, or 360 in mode 2. OnDrag rotates the arm by the angle
 * the pointer sweeps around the arm, clamped to 300–365 degrees, and OnEndDrag judges the release
 * angle. In mode 1, a release outside 300–330 sets success, parks the arm at 360 and sends
 * PLAY_STOPPED; otherwise playback resumes. In mode 2, entered through IntoMode2, a release inside
 * that range puts the arm at 318 and starts disc2 and the good music. A success disables dragging
 * until IntoMode2.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StylusDragScript : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public bool canDrag = true;

    public Chapter4_1Manager chapterManager;

    private bool success = false;

    public GameObject stick;

    private float oriZ;

    public GameObject disc1;

    public GameObject disc2;

    public GameObject subtitle;

    public AudioClip stylusOutClip;

    public AudioClip stylusInClip;

    public AudioClip stylusDownClip;

    public AudioClip stylusUpClip;

    /// <summary>
    /// Angles are in degrees. OnDrag clamps to dragMin–dragMax, OnEndDrag tests dragMin–dragOK, and
    /// playDeg is the resting angle after a mode 2 success.
    /// </summary>
    private float dragMin = 300;
    private float dragOK = 330;
    private float dragMax = 365;
    private float playDeg = 318;

    private bool firstHide = true;

    public int mode = 1;

    // Use this for initialization
    void Start()
    {
        oriZ = stick.transform.localEulerAngles.z;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void IntoMode2()
    {
        mode = 2;
        canDrag = true;
        success = false;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if (!canDrag || success)
        {
            return;
        }

        if (mode == 1)
        {
            MiscUtil.SendFSMEvent(disc1, "STOP");
            AudioManager.instance.musicSource.Pause();
            oriZ = stick.transform.localEulerAngles.z;

            AudioManager.instance.PlayEFX(stylusOutClip);
        }
        else if (mode == 2)
        {
            // Mode 2 measures from 360, where mode 1's success parked the arm.
            oriZ = 360;
            AudioManager.instance.PlayEFX(stylusUpClip);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (!canDrag)
        {
            return;
        }

        var start = data.position - data.pressPosition;

        start = MiscUtil.GetLocalVector2(start, this.transform);

        var startPos = stick.transform.parent.InverseTransformPoint(data.position);
        var endPos = stick.transform.parent.InverseTransformPoint(data.pressPosition);

        Vector3 stickPos = stick.transform.localPosition;

        Debug.Log(stickPos + " " + startPos + " " + endPos);


        // Atan2(x, y) gives the pointer's bearing from the arm, measured from +y. For example,
        // press at 10 and current at 25 gives deg 15, so oriZ 340 becomes endZ 325.
        var dir1 = Mathf.Atan2(stickPos.x - startPos.x, stickPos.y - startPos.y) * Mathf.Rad2Deg;
        var dir2 = Mathf.Atan2(stickPos.x - endPos.x, stickPos.y - endPos.y) * Mathf.Rad2Deg;


        var deg = dir1 - dir2;

        var endZ = oriZ - deg;
        Debug.Log(dir1 + " " + dir2 + " " + endZ);
        // Up to 365 is allowed, but eulerAngles reads it back in 0–360, so 365 reads as 5 and
        // fails the OK range.
        endZ = Mathf.Clamp(endZ, dragMin, dragMax);
        Debug.Log("final z " + endZ);

        stick.transform.localRotation = Quaternion.Euler(0, 0, endZ);
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!canDrag)
        {
            return;
        }

        float z = stick.transform.localRotation.eulerAngles.z;

        if (mode == 1)
        {
            // In mode 1, staying within 300–330 keeps playing; any other release counts as lifting
            // the arm off.
            if (z <= dragOK && z >= dragMin)
            {
            }
            else
            {
                canDrag = false;
                success = true;
            }

            if (success)
            {
                AudioManager.instance.PlayEFX(stylusDownClip);
                stick.transform.localRotation = Quaternion.Euler(0, 0, 360);
                MiscUtil.SendFSMEvent(MiscUtil.GetStep(gameObject), "PLAY_STOPPED");
            }
            else
            {
                AudioManager.instance.PlayEFX(stylusInClip);
                MiscUtil.SendFSMEvent(disc1, "PLAY");
                AudioManager.instance.musicSource.UnPause();
                // On failure the arm returns to its drag-start angle, and the disc and music
                // resume.
                stick.transform.localRotation = Quaternion.Euler(0, 0, oriZ);

            }
        }
        else if (mode == 2)
        {
            // In mode 2 the release must fall inside 300–330 to count as placing the stylus.
            if (z <= dragOK && z >= dragMin)
            {
                canDrag = false;
                success = true;
            }
            else
            {
            }

            if (success)
            {
                AudioManager.instance.PlayEFX(stylusInClip);
                stick.transform.localRotation = Quaternion.Euler(0, 0, playDeg);
                MiscUtil.SendFSMEvent(MiscUtil.GetStep(gameObject), "STYLUS_PUT_ON");

                MiscUtil.SendFSMEvent(disc2, "PLAY");
                this.chapterManager.PlayGoodBGM();
            }
            else
            {
                AudioManager.instance.PlayEFX(stylusDownClip);
                // On a miss the arm goes back to 360.
                stick.transform.localRotation = Quaternion.Euler(0, 0, oriZ);
            }
        }
    }
}
