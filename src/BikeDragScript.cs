/*
 * Lets the player mirror rightBike by dragging rightward. Drag distance maps its x scale from -1
 * to 1, and a full 200-unit drag locks the flip and reports it to the manager on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class BikeDragScript : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler {

	public bool canDrag = true;

	bool success = false;
	bool reportedOK = false;

	public GameObject rightBike;

	public Chapter3_2Manager manager;

	void Start () {
	}


	void Update () {
	
	}

	public void OnBeginDrag(PointerEventData data) {

		if (!canDrag || success) {
			return ;
		}
	}

	public void OnDrag(PointerEventData data) {

		if (!canDrag || success) {
			return ;
		}

		// The drag is measured from the press point and converted to local space. Leftward
		// movement clamps to 0.
		Vector2 drag = (data.position - data.pressPosition);
		drag = MiscUtil.GetLocalVector2(drag,transform);

		float dragX = drag.x;
		int maxDistance = 200;

		dragX = Mathf.Clamp(dragX,0,maxDistance);

		float percent = dragX / maxDistance;
		// Example: a 0-unit drag gives -1 (mirrored), 100 gives 0, and 200 gives 1.
		float scaleX = -1 + 2 * percent;

		Vector3 scale = rightBike.transform.localScale;
		scale.x = scaleX;
		rightBike.transform.localScale = scale;

		// Success requires reaching the clamped maximum. Releasing earlier snaps the scale back to
		// -1 in OnEndDrag.
		if (dragX == maxDistance) {
			canDrag = false;
			success = true;
		}
	}

	public void OnEndDrag(PointerEventData data) {
		if (!success) {
			Vector3 scale = rightBike.transform.localScale;
			scale.x = -1;
			rightBike.transform.localScale = scale;
		} else if (!reportedOK) {
			// Only the release that completes the flip reports it.
			reportedOK = true;
			manager.BikeOK();
		}
	}

}
