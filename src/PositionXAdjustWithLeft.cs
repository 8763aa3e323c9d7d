/*
 * Keeps the frame RectTransform xMargin units to the right of the left RectTransform, recomputing
 * in Start and every Update. PositionXAdjustWithArray reuses the static Calc to chain a row of
 * elements pair by pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositionXAdjustWithLeft : MonoBehaviour {

	// Use this for initialization
    public RectTransform left;
    public RectTransform frame;
    public float xMargin = 30;
    // Use this for initialization
	void Start () {
        Calc(left, frame, xMargin);
	}
	
	// Update is called once per frame
	void Update () {
        Calc(left, frame, xMargin);
	}


    public static void Calc(RectTransform left, RectTransform frame, float xMargin)
    {
        // a is left's right edge in frame's local space. For a Text it is measured from left's
        // xMin plus the text's preferred width, so the gap follows the drawn text rather than the
        // rect.
        float a = left.rect.xMax + frame.InverseTransformPoint(left.position).x;
        Text le = left.GetComponent<Text>();
        if (le != null)
        {
            a = frame.InverseTransformPoint(left.position).x + left.rect.xMin + le.preferredWidth;
            if (le.GetComponent<RectTransform>().anchorMin.x != 0 || le.GetComponent<RectTransform>().anchorMax.x != 0)
                Debug.LogWarning("FrameHeightAdjustWithText: text alignment not set to Upper");
        }

        float x = frame.rect.xMin;

        // 需要往左移的
        float needMoveToLeft = x - xMargin - a;
        Vector3 te = frame.localPosition;
        // Example: frame's left edge at -50, xMargin 30 and a at -100 give needMoveToLeft 20, so
        // frame shifts 20 left, leaving a gap of 30.
        frame.localPosition = new Vector2(te.x - needMoveToLeft, te.y);
    }
}
