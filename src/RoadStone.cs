/*
 * A road stone that moves using its SpeedObject base. It reports to the step's StoneJumpScript the
 * first time its left edge passes the right edge of its parent layer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class RoadStone : SpeedObject
{
	GameObject layerStone;
	StoneJumpScript jumpScript;
	RectTransform rect;
	public bool passed = false;

	public int index;

	bool everOut = false;

	void Start ()
	{
		rect = MiscUtil.GetRectTransform (gameObject);
		layerStone = transform.parent.gameObject;
		jumpScript = MiscUtil.GetStep (gameObject).GetComponent<StoneJumpScript> ();
	}

	void Update ()
	{
		base.Update ();

		CheckIfRunOutScreen ();
	}

	void CheckIfRunOutScreen ()
	{
		// everOut makes the report happen at most once per stone.
		if (!everOut) {
			if ((rect.localPosition.x + rect.rect.xMin) > MiscUtil.GetRectTransform (layerStone).rect.xMax) {
				everOut = true;
				jumpScript.StoneOutOfScreen (this);
			}
		}
	}
}
