/*
 * Lets the player drag this object vertically between -70 and 140. Reaching the top sends
 * NOTEBOOK_DRAGGED_OUT to the step once and then locks further dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class TinyNotebookDragScript : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	bool success = false;
	public bool canDrag = true;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void OnBeginDrag (PointerEventData data)
	{
		if (!canDrag || success) {
			return;
		}
	}

	public void OnDrag (PointerEventData data)
	{
		if (!canDrag || success) {
			return;
		}
		Vector2 delta = data.delta;
		delta = MiscUtil.GetLocalVector2 (delta, transform);
		float deltaY = delta.y;
		float newY = transform.localPosition.y + deltaY;
		int topY = 140;
		newY = Mathf.Clamp (newY, -70, topY);
		Vector3 pos = transform.localPosition;
		pos.y = newY;
		transform.localPosition = pos;

		// Clamping makes newY exactly 140 whenever a drag reaches or passes the top, so the
		// equality test succeeds.
		if (newY == topY) {
			canDrag = false;
			success = true;
			MiscUtil.SendFSMEvent(MiscUtil.GetStep(gameObject), "NOTEBOOK_DRAGGED_OUT");
		}
	}

	public void OnEndDrag (PointerEventData data)
	{
	}
}
