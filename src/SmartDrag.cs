/*
 * Lets a UI element be dragged inside a clamped box. If it is released inside a drop rectangle, it
 * snaps to destiPosition; otherwise it returns to where the drag began. A successful drop sets
 * canDrag false, calls the successed delegate and sends successedEvent to successedFsm. All
 * positions are localPosition values.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class SmartDrag : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

    public bool canDrag = true;
    private bool success = false;

    public Vector2 restrictMin;
    public Vector2 restrictMax;
    public Vector2 dropMin;
    public Vector2 dropMax;
    public Vector2 destiPosition;
    public Action successed;
    public GameObject successedFsm;
    public string successedEvent;
    

    private Vector3 oriPosi;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    public void OnBeginDrag(PointerEventData data)
    {
        if (!canDrag || success)
            return;

        oriPosi = transform.localPosition;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!canDrag)
            return;


        Vector2 localDelta = data.delta;
        // The pointer's delta is passed through MiscUtil.GetLocalVector2 with this transform
        // before being added to the local position.
        localDelta = MiscUtil.GetLocalVector2(localDelta,gameObject.transform);

        // localpos which eclude parent of canvas
        var pos = MiscUtil.GetRectTransform(gameObject).localPosition + new Vector3(localDelta.x, localDelta.y);

        // The restrict box bounds every drag step. For example, with restrictMax.x 100 the element
        // stays at x 100 even if the pointer goes further.
        pos.x = Mathf.Clamp(pos.x, restrictMin.x, restrictMax.x);
        pos.y = Mathf.Clamp(pos.y, restrictMin.y, restrictMax.y);
        transform.localPosition = pos;


    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!canDrag)
            return;


        // The drop check is inclusive on all four edges, and success stays false if any one of
        // them fails.
        if (transform.localPosition.x >= dropMin.x)
            if (transform.localPosition.x <= dropMax.x)
                if (transform.localPosition.y >= dropMin.y)
                    if (transform.localPosition.y <= dropMax.y)
                        success = true;

        if (success)
        {
            transform.localPosition = new Vector3(destiPosition.x, destiPosition.y);
            canDrag = false;
            if (successed != null)
                successed();
            if (successedFsm != null)
                MiscUtil.SendFSMEvent(successedFsm, successedEvent);
        }
        else
        {
            // oriPosi is recorded in OnBeginDrag, and a failed drop restores it.
            transform.localPosition = oriPosi;
        }

        

    }
}
