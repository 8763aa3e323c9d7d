/*
 * Lets the player drag the right frame up and down inside the board layer. It does this only while
 * the breakout script allows it, and its canDrag flag is copied from that script every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class RightFrameDragScript : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public GameObject breakout;
	public bool canDrag = false;
	bool success = false;

	public GameObject rightFrame;
	public GameObject boardLayer;

	void Start ()
	{
	}

	void Update ()
	{
		canDrag = breakout.GetComponent<BreakoutScript> ().canMoveRightFrame;
	}

	public void OnBeginDrag (PointerEventData data)
	{
		if (!canDrag) {
			return;
		}
		// Starting a drag hides the keycap layer if it is still showing.
		if (breakout.GetComponent<BreakoutScript> ().keycapLayer.activeSelf) {
			breakout.GetComponent<BreakoutScript> ().keycapLayer.SetActive (false);
		}
	}

	public void OnDrag (PointerEventData data)
	{
		if (!canDrag) {
			return;
		}

		// Any drag movement marks the frame as moved on the breakout script.
		breakout.GetComponent<BreakoutScript> ().alreadyMovedFrame = true;
		Vector2 delta = data.delta;
		delta = MiscUtil.GetLocalVector2 (delta, transform);
		float deltaY = delta.y;
		float newY = rightFrame.transform.localPosition.y + deltaY;
		// The clamp keeps the frame's rect inside the board's rect. For example, a board yMax of
		// 400 and a frame yMax of 50 give a top limit of 350.
		float boardLayerTopY = MiscUtil.GetRectTransform (boardLayer).rect.yMax - MiscUtil.GetRectTransform (rightFrame).rect.yMax;
		float boardLayerBottoomY = MiscUtil.GetRectTransform (boardLayer).rect.yMin - MiscUtil.GetRectTransform (rightFrame).rect.yMin;
		newY = Mathf.Clamp (newY, boardLayerBottoomY, boardLayerTopY);
		Vector3 pos = rightFrame.transform.localPosition;
		pos.y = newY;
		rightFrame.transform.localPosition = pos;

	}

	public void OnEndDrag (PointerEventData data)
	{
	}
}
