/*
 * Watches one scrolling text's right edge against the barrage area and reports each event once:
 * when it is xInter inside the right edge, which frees the lane, and when it passes the left edge.
 * Clicks are forwarded with the last pointer press position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BulletText : MonoBehaviour {

	public GameObject barrage;
	public BarrageScript barrageScript;

	public int orbitIndex;

	public int index;

	public bool everOut;
	public bool everShowEnd;

	public int xInter = 250;

	void Start () {
		// A random gap from 250 to 399 varies the spacing before the lane's next text starts.
		xInter = Random.Range(250,400);
	}


	void Update () {
		float thisMaxX = MiscUtil.GetRectTransform(gameObject).localPosition.x + MiscUtil.GetRectTransform(gameObject).rect.xMax;
		float barrageMaxX = MiscUtil.GetRectTransform(barrage).rect.xMax;
		float barrageMinX = MiscUtil.GetRectTransform(barrage).rect.xMin;

		if (!everShowEnd && thisMaxX < barrageMaxX - xInter) {
			everShowEnd = true;
			barrageScript.BulletShowEnd(this);
		}

		if (!everOut && thisMaxX < barrageMinX) {
			everOut = true;
			barrageScript.BulletOut(this);
		}
	}

	public void TextClicked() {
		PointerEventData pe = HutongGames.PlayMaker.Actions.GetLastPointerDataInfo.lastPointeEventData;
		barrageScript.BulletClicked(this,pe.pressPosition);
	}
}
