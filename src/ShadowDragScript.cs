/*
 * Lets the player drag the shadow layer sideways within a quarter of the breakout window's width
 * on each side. Reaching the right limit locks dragging, slides the layer to half the width and
 * then flags the breakout script.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class ShadowDragScript : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public GameObject breakout;
	public bool canDrag = false;
	bool success = false;

	float winWidth;

	public GameObject shadowLayer;

	void Start ()
	{
		// The window width is read once in Start, so later resizes do not change the limits.
		winWidth = MiscUtil.GetRectTransform (breakout).rect.width;
	}

	void Update ()
	{
	}

	public void OnBeginDrag (PointerEventData data)
	{
		if (!canDrag || success) {
			return;
		}
		// The first drag hides the breakout prompt finger.
		breakout.GetComponent<BreakoutScript> ().promptFinger.SetActive (false);
	}

	public void OnDrag (PointerEventData data)
	{
		if (!canDrag) {
			return;
		}

		Vector2 delta = data.delta;
		delta = MiscUtil.GetLocalVector2 (delta, transform);
		float deltaX = delta.x;
		float newX = shadowLayer.transform.localPosition.x + deltaX;
		float widthHalf = winWidth * 0.25f;
		float widthLeftHalf = -widthHalf;
		newX = Mathf.Clamp (newX, widthLeftHalf, widthHalf);
		Vector3 pos = shadowLayer.transform.localPosition;
		pos.x = newX;
		shadowLayer.transform.localPosition = pos;

		// Counts as finished within 5 units of the right limit. For example, a width of 800 gives
		// limits of ±200, triggers at 195 and slides the layer to 400 over 1 s.
		if (newX >= (widthHalf - 5)) {
			canDrag = false;
			success = true;
			Sequence mySequence = DOTween.Sequence ();           	//动画  
			mySequence.Append (MiscUtil.GetRectTransform (shadowLayer).DOLocalMoveX (winWidth * 0.5f, 1f));  
			mySequence.AppendCallback (() => {
				breakout.GetComponent<BreakoutScript>().alreadyDragedToEnd = true;
			});
			mySequence.Play ();            									//启动动画  

		}
	}

	public void OnEndDrag (PointerEventData data)
	{
	}
}
