/*
 * Lets the player pull the object up to 100 local units above its starting position. A full pull
 * locks it and sends the FSM event GET, while an earlier release snaps it back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class PackDragScript : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler {

	public bool canDrag = true;

	Vector3 oriPosi;

	bool success = false;

	void Start () {
		// The rest position is captured once and restored after every incomplete drag.
		oriPosi = transform.localPosition;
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
		
		Vector2 drag = (data.position - data.pressPosition);
		drag = MiscUtil.GetLocalVector2(drag,transform);

		// Despite its name, dragX holds the vertical component, and downward drags clamp to 0.
		float dragX = drag.y;
		int maxDistance = 100;

		dragX = Mathf.Clamp(dragX,0,maxDistance);

		Vector3 posi = oriPosi;
		posi.y = oriPosi.y + dragX;
		transform.localPosition = posi;

		if (dragX == maxDistance) {
			canDrag = false;
			success = true;

			MiscUtil.SendFSMEvent(gameObject,"GET");
		}
	}

	public void OnEndDrag(PointerEventData data) {
		if (!success) {
			transform.localPosition = oriPosi;
		}
	}


}
