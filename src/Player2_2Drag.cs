using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The chapter 2-2 player's drag into the train. While canDrag, a drag reaching
/// SUCCEED_DISTANCE units to the right (toward the train; position - pressPosition) tells the
/// chapter's DragSucceeded, once per drag.
/// </summary>
public class Player2_2Drag : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public const float SUCCEED_DISTANCE = 100f;

    public bool canDrag = true;

    public Chapter2_2Manager chapterManager;

    bool succeeded;

    public void OnBeginDrag(PointerEventData data)
    {
        succeeded = false;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!canDrag || succeeded)
            return;

        Vector2 drag = data.position - data.pressPosition;
        if (drag.x >= SUCCEED_DISTANCE)
        {
            succeeded = true;
            // Unset, it is the scene's manager (tagged "ChapterManager").
            if (chapterManager == null)
                chapterManager = GameObject.FindGameObjectWithTag("ChapterManager").GetComponent<Chapter2_2Manager>();
            chapterManager.DragSucceeded();
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
    }
}
