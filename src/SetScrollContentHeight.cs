/*
 * Sizes a scroll Content rect so its height reaches down to the bottom of lastOne plus
 * bottomPadding, recomputing in Start and every Update. Only sizeDelta.y changes; the width is
 * kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetScrollContentHeight : MonoBehaviour {

	// Use this for initialization
    // For Content gameObject
    public RectTransform lastOne;
    public float bottomPadding = 0;

	void Start () {
        Calc(this.gameObject, lastOne, bottomPadding);
	}
	
	void Update () {
        Calc(this.gameObject, lastOne, bottomPadding);
	}

    public static void Calc(GameObject content,RectTransform lastOne,float bottomPadding)
    {
        RectTransform rt = content.GetComponent<RectTransform>();

        // relative to the Content
        float lastOneLastLinePos = rt.InverseTransformPoint(lastOne.position).y + lastOne.rect.yMin;
        // if last one is text then calc it's minimum
        Text lastText = lastOne.GetComponent<Text>();
        if (lastText != null)
        {
            // For a Text, the bottom is taken as lastOne's pivot minus the text's preferredHeight.
            lastOneLastLinePos = rt.InverseTransformPoint(lastOne.position).y - lastText.preferredHeight;
            if (lastText.alignment > TextAnchor.UpperRight || lastText.GetComponent<RectTransform>().anchorMin.y != 1 || lastText.GetComponent<RectTransform>().anchorMax.y != 1)
                Debug.LogWarning("FrameHeightAdjustWithText: text alignment not set to Upper");
        }

        // The bottom position is negative below the content's pivot, so negating it gives the
        // height. For example, a bottom at -400 with padding 20 gives sizeDelta.y 420.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, -lastOneLastLinePos + bottomPadding);
    }
}
