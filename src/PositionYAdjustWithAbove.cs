/*
 * Places frame so its top edge sits bottomMargin units below the bottom of above, recomputing in
 * Start and every Update. Both edges are converted into frame's parent space before comparing.
 * When above is a Text, its visible bottom is taken as its top minus preferredHeight.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositionYAdjustWithAbove : MonoBehaviour {

    public RectTransform above;
    public RectTransform frame;
    public float bottomMargin = 30;

	void Start () {
        Calc(above, frame, bottomMargin);
	}
	
	void Update () {
        Calc(above, frame, bottomMargin);
	}

    public static void Calc(RectTransform above, RectTransform frame, float bottomMargin)
    {
        Vector3 aPos = above.TransformPoint(new Vector3(0, above.rect.yMin, 0));
        float y = frame.parent.InverseTransformPoint(aPos).y;

        Text le = above.GetComponent<Text>();
        if (le != null)
        {
            aPos = above.TransformPoint(new Vector3(0, above.rect.yMax - le.preferredHeight, 0));
            y = frame.parent.InverseTransformPoint(aPos).y;
            // TextAnchor values after UpperRight are the middle and lower alignments, for which
            // top-minus-preferredHeight would not match the drawn text.
            if (le.alignment > TextAnchor.UpperRight || le.GetComponent<RectTransform>().anchorMin.y != 1 || le.GetComponent<RectTransform>().anchorMax.y != 1)
                Debug.LogWarning("FrameHeightAdjustWithText: text alignment not set to Upper");
        }

        Vector3 fPos = frame.TransformPoint(new Vector3(0, frame.rect.yMax, 0));
        float y2 = frame.parent.InverseTransformPoint(fPos).y;

        // 需要往上移的
        float needMoveToUp = y2 + bottomMargin - y;

        // Example: above's bottom at 100, frame's top at 120 and margin 30 give needMoveToUp 50,
        // so frame drops by 50 and its top lands at 70.
        Vector3 yy = frame.localPosition;
        // 给pivot3/4/5留下间隙
        frame.localPosition = new Vector2(yy.x, yy.y - needMoveToUp);
    }
}
