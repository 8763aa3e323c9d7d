/*
 * Stacks this object's RectTransform children vertically in sibling order, each one bottomMargin
 * units below the previous one, at Start and every Update. Children are handled first to last, so
 * each placement uses the already-moved position of the child above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositionYAdjustWithArray : MonoBehaviour {

    public float bottomMargin = 30;

	// Use this for initialization
	void Start () {
        Calc();
	}
	
	// Update is called once per frame
	void Update () {
        Calc();
    }

    void Calc()
    {
        int len = transform.childCount;
        // With zero or one child there is no pair to stack.
        if (len <= 1)
            return;

        for (int i = 1; i < len; i++)
        {
            RectTransform above = transform.GetChild(i-1).GetComponent<RectTransform>();
            RectTransform frame = transform.GetChild(i).GetComponent<RectTransform>();

            // Above's bottom edge is measured in frame's own local space, as above's pivot
            // position in that space plus above.rect.yMin. For a Text, the top minus
            // preferredHeight is used instead.
            float y = above.rect.yMin + frame.InverseTransformPoint(above.position).y;
            
            Text le = above.GetComponent<Text>();
            if (le != null)
            {
                y = frame.InverseTransformPoint(above.position).y + above.rect.yMax - le.preferredHeight;
                if (le.alignment > TextAnchor.UpperRight || le.GetComponent<RectTransform>().anchorMin.y != 1 || le.GetComponent<RectTransform>().anchorMax.y != 1)
                    Debug.LogWarning("FrameHeightAdjustWithText: text alignment not set to Upper");
            }

            // frame.rect.yMax is frame's top edge in its own space, so both edges share one space.
            float y2 = frame.rect.yMax;

            // 需要往上移的
            float needMoveToUp = y2 + bottomMargin - y;

            Vector3 yy = frame.localPosition;
            // 给pivot3/4留下间隙
            frame.localPosition = new Vector2(yy.x, yy.y - needMoveToUp);
        }
    }
}
