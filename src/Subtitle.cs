/*
 * Drives the on-screen subtitle Text. Every frame it resizes the background image to the text's
 * preferred size. It also shows or hides the text through its CanvasGroup according to
 * OptionControl.needSubtitle, which Start loads from PlayerPrefs. ChangeDIR moves the text, its
 * canvas rect and the background together to the top, center or bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LS;

public class Subtitle : MonoBehaviour {

	// Use this for initialization
    public RectTransform canvas;
    public RectTransform white;

    private Text text;

	void Awake () {
        text = GetComponent<Text>();
	}
    void Start()
    {
        int v = PlayerPrefs.GetInt(PrefDef.PREF_I_NEED_SUBTITLE, 1);
        // The stored value defaults to 1 (on), and any value other than 1 turns subtitles off.
        OptionControl.needSubtitle = (v == 1) ? true : false;
        AdjustFontSize();
    }

	
    void Update () {
        UpdateWhite();
        UpdateVisible();
    }

    void UpdateVisible()
    {
        // Alpha 0 hides the text but keeps the object active, so Update keeps running and the
        // option can switch it back on.
        GetComponent<CanvasGroup>().alpha = OptionControl.needSubtitle ? 1 : 0;
    }

    public void UpdateWhite()
    {
        // Called every frame and by Step after setting new text, so the background always matches
        // the current text size.
        MiscUtil.SetRealSize(white.gameObject, text.preferredWidth, text.preferredHeight);
    }

    void AdjustFontSize()
    {
        // On mobile, the font size and the best-fit maximum are both fixed at 30; other platforms
        // keep the inspector values.
        if (MiscUtil.IsMobilePlatform())
        {
            text.fontSize = 30;
            text.resizeTextMaxSize = 30;
        }
        else
        {
        }
    }

    public void ChangeDIR(DIR dir)
    {
        // Any other DIR value leaves the layout unchanged.
        if (dir == DIR.TOP)
            ChangeToTop();
        else if(dir == DIR.CENTER)
            ChangeToMiddle();
        else if(dir == DIR.BOTTOM)
            ChangeToBottom();
    }

    public void ChangeToTop()
    {
        RectTransform self = GetComponent<RectTransform>();
        MiscUtil.SetAli(self, DIR.TOP);
        // Top and bottom modes offset the text a fixed amount from its anchor, 9 down or 23 up,
        // while middle puts it at local zero. The canvas and background are always placed at local
        // zero.
        self.anchoredPosition = new Vector2(0,-9);
        text.alignment = TextAnchor.UpperCenter;


        MiscUtil.SetAli(canvas, DIR.TOP);
        canvas.localPosition = new Vector2(0, 0);

        MiscUtil.SetAli(white, DIR.TOP);
        white.localPosition = new Vector2(0, 0);
    }

    public void ChangeToBottom()
    {
        RectTransform self = GetComponent<RectTransform>();
        MiscUtil.SetAli(self, DIR.BOTTOM);
        self.anchoredPosition = new Vector2(0, 23);
        text.alignment = TextAnchor.LowerCenter;


        MiscUtil.SetAli(canvas, DIR.BOTTOM);
        canvas.localPosition = new Vector2(0, 0);

        MiscUtil.SetAli(white, DIR.BOTTOM);
        white.localPosition = new Vector2(0, 0);
    }

    public void ChangeToMiddle()
    {
        RectTransform self = GetComponent<RectTransform>();
        MiscUtil.SetAli(self, DIR.CENTER);
        transform.localPosition = new Vector2(0, 0);
        text.alignment = TextAnchor.MiddleCenter;

        MiscUtil.SetAli(canvas, DIR.CENTER);
        canvas.localPosition = new Vector2(0, 0);

        MiscUtil.SetAli(white, DIR.CENTER);
        white.localPosition = new Vector2(0, 0);
    }
}
