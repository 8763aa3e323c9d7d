/*
 * Runs a typing exercise over a code listing loaded from a text resource, where each line becomes
 * a UI Text row. The player presses 0 or 1 to match the digits 0, 1 and 2 in the current row from
 * left to right. A correct press paints the typed prefix green and moves through the row, then on
 * to the next row that holds a digit, scrolling the content up when needed. A wrong press resets
 * the row. No key matches '2', so a miss there counts toward NEED_CHOICE and copies the row's
 * geometry into the 3_ShowChoiceDialog state machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;

public class CodeContentScript : MonoBehaviour {

    public GameObject step;
    /// <summary>
    /// Picked by name in Awake from the step's state machines; receives the positions and widths of
    /// a row where a '2' was missed.
    /// </summary>
    private PlayMakerFSM fsm3;
    public RectTransform selectedBar;
    public GameObject scrollView;

    private List<string> linesRaw = new List<string>();
    private List<GameObject> lines = new List<GameObject>();
    /// <summary>
    /// Row being typed; together with currentInnerIndex, the position from which the next digit is
    /// searched.
    /// </summary>
    private int currentLineIndex;
    private int currentInnerIndex;
    public Button btn0;
    public Button btn1;
    public GameObject btnPrompt;
    public GameObject codeLinePrefab;

    private GameObject testGo;
    /// <summary>
    /// Width of the text before the first digit of a row containing '2'. When several rows qualify,
    /// the last row's measurement is kept.
    /// </summary>
    private float space4Width;
    private float impossibleLineContentWidth;
    /// <summary>
    /// Only 0 and 1 have keys, so a '2' can never be typed correctly.
    /// </summary>
    private char[] searchChar = new char[]{ '0', '1', '2' };

    #region PARAMS
    /// <summary>
    /// Serves both as the margin below the last row of the scroll content and as the least distance
    /// a newly current row keeps from the view's bottom edge.
    /// </summary>
    private float bottomPadding = 200f;

    private float fontSize;

    private bool canInput = true;
    private bool firstTypedRight = true;

    /// <summary>
    /// Wrong presses on a '2', and correct presses in a row since the last such miss.
    /// </summary>
    private int failOnImpossibleTaskCount;
    private bool lastLineIsImpossible;
    private int typedRightSinceImpossibleLineEnd;
    #endregion

    #region lazy task
    /// <summary>
    /// Set by MoveToNextLine and run once on the next correct press, so skipped digit-free rows
    /// turn green only after the player types again.
    /// </summary>
    private System.Action taskInNextInputRight;
    private List<int> needGreenLines = new List<int>();
    #endregion

    #region init
    void Awake()
    {
        PlayMakerFSM[] fsms = step.GetComponents<PlayMakerFSM>();
        foreach (PlayMakerFSM fsm in fsms)
        {
            if (fsm.FsmName == "3_ShowChoiceDialog")
            {
                fsm3 = fsm;
            }
        }
    }

    // Use this for initialization
    void Start () 
    {
        LoadCodes();

        if (MiscUtil.IsMobilePlatform())
        {
            btnPrompt.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () 
    {
        // Key down and key up share one else-if chain, so at most one branch runs per frame and 0
        // wins over 1.
        if (Input.GetKeyDown(KeyCode.Keypad0)|| Input.GetKeyDown(KeyCode.Alpha0))
        {
            btn0.GetComponent<Animator>().SetTrigger("Pressed");
            PlayerKeyPressed(0);
            btnPrompt.SetActive(false);
        }
        else if (Input.GetKeyUp(KeyCode.Keypad0) || Input.GetKeyUp(KeyCode.Alpha0))
        {
            btn0.GetComponent<Animator>().SetTrigger("Normal");
        }
        else if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Alpha1))
        {
            btn1.GetComponent<Animator>().SetTrigger("Pressed");
            PlayerKeyPressed(1);
            btnPrompt.SetActive(false);
        }
        else if (Input.GetKeyUp(KeyCode.Keypad1)|| Input.GetKeyUp(KeyCode.Alpha1))
        {
            btn1.GetComponent<Animator>().SetTrigger("Normal");
        }
    }
    #endregion

    #region loadcodes
    private void LoadCodes()
    {
        string path = "Txt/2_4_Code";
        TextAsset txt = (TextAsset)Resources.Load(path);
        string s = txt.ToString();

        StringReader reader = new System.IO.StringReader(s);
        string str = reader.ReadLine();
        while (str != null)
        {
            linesRaw.Add(str);
            str = reader.ReadLine();
        }

        for (int i = 0; i < linesRaw.Count; i++)
        {
            GameObject go = GameObject.Instantiate(codeLinePrefab) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.GetComponent<RectTransform>().anchoredPosition = codeLinePrefab.GetComponent<RectTransform>().anchoredPosition;
            lines.Add(go);
            Text text = go.GetComponent<Text>();
            fontSize = text.fontSize;
            text.text = linesRaw[i];
            if (i > 0)
            {
                // Stacks each row below the previous one.
                PositionYAdjustWithAbove.Calc(lines[i-1].GetComponent<RectTransform>(), go.GetComponent<RectTransform>(), 0);
            }


            // IndexOf gives -1 when there is no '2' and 0 when the row starts with one; only rows
            // with text before their first '2' are measured.
            int charIndex = linesRaw[i].IndexOf('2');
            if (charIndex > 0)
            {
                
                // The cut ends at the first digit of any kind. For "  10 2" it is two spaces, so
                // space4Width is the width of two spaces.
                int trimStart= linesRaw[i].IndexOfAny(searchChar);
                string sub = linesRaw[i].Substring(0, trimStart);

                GameObject go1 = GameObject.Instantiate(codeLinePrefab) as GameObject;
                go1.transform.parent = this.transform;
                go1.transform.localScale = new Vector3(1, 1, 1);
                go1.GetComponent<RectTransform>().anchoredPosition = codeLinePrefab.GetComponent<RectTransform>().anchoredPosition;

                Text text1 = go1.GetComponent<Text>();
                text1.text = sub;
                space4Width = text1.preferredWidth;
                // Width from the first digit to the end of the row.
                impossibleLineContentWidth = text.preferredWidth - space4Width;
                GameObject.Destroy(go1);

            }
            
        }

        // The resource must hold at least one line, since the content height is taken from the
        // last row.
        SetScrollContentHeight.Calc(this.gameObject, lines[lines.Count-1].GetComponent<RectTransform>(), bottomPadding);
    }
    #endregion

    public void SetCanInput(bool b)
    {
        canInput = b;
    }

    #region input action
    public void PlayerKeyPressed(int num)
    {
        if (!canInput)
        {
            return;
        }

        if (currentLineIndex >= linesRaw.Count)
        {
            return;
        }

        string line = linesRaw[currentLineIndex];
        // Searching from currentInnerIndex skips digits already typed, and lastCharIndex marks
        // where the row is complete.
        int charIndex = line.IndexOfAny(searchChar, currentInnerIndex);
        int lastCharIndex = line.LastIndexOfAny(searchChar);

        // MoveToNextLine only stops on rows containing a digit, but row 0 is used as loaded, so
        // the listing's first line must contain one.
        char c = line[charIndex];

        GameObject lineOnUi = lines[currentLineIndex];
        Text uiText = lineOnUi.GetComponent<Text>();

        AudioManager.instance.PlayEFX("Type_" + Random.Range(1, 7), true);

        if (num.ToString() == c.ToString())
        {
            // The first correct press of the exercise hides subtitle 3 after 1.5 seconds.
            if (firstTypedRight)
            {
                firstTypedRight = false;
                step.GetComponent<Step>().SmartHideSubtitleForIndex(3, 1.5f);
            }

            currentInnerIndex = charIndex + 1;
            // For "a=10;" from index 0, pressing 1 gives charIndex 2: "a=1" turns green, "0;"
            // stays plain, and the search resumes at 3.
            string left = line.Substring(0, charIndex + 1);
            string right = line.Substring(charIndex + 1);
            string s = "<color=green>" + left + "</color>" + right;
            uiText.text = s;

            if (taskInNextInputRight != null)
            {
                taskInNextInputRight();
                taskInNextInputRight = null;
            }


            // After a miss on a '2', the sixth consecutive correct press fires READ_LAST_SUBTITLES
            // once; any wrong press resets the count.
            if (lastLineIsImpossible)
            {
                
                typedRightSinceImpossibleLineEnd++;
                if (typedRightSinceImpossibleLineEnd == 6)
                {
                    lastLineIsImpossible = false;
                    MiscUtil.SendFSMEvent(step, "READ_LAST_SUBTITLES");
                }
            }

            // Typing the last digit greens the whole row and advances.
            if (charIndex == lastCharIndex)
            {
                s = "<color=green>" + line + "</color>";
                uiText.text = s;

                MoveToNextLine();
            }
        }
        else
        {
            // A wrong press restores the plain row and restarts it from its first digit.
            typedRightSinceImpossibleLineEnd = 0;
            AudioManager.instance.PlayEFX("Error", true);
            uiText.text = line;
            currentInnerIndex = 0;

            if (c == '2')
            {
                failOnImpossibleTaskCount++;
                // Tested for equality, so NEED_CHOICE fires only on the third miss and not on
                // later ones.
                if (failOnImpossibleTaskCount == 3)
                {
                    MiscUtil.SendFSMEvent(step, "NEED_CHOICE");
                }

                lastLineIsImpossible = true;

                FsmVector3 pose = fsm3.Fsm.GetFsmVector3("impossibleLinePosi");
                // Start and end of the row's content, taken half a font size below the row's pivot
                // and converted to world space.
                Vector3 temp = lineOnUi.transform.TransformPoint(new Vector3(space4Width, -uiText.fontSize/2));
                pose.Value = new Vector3(temp.x, temp.y);

                pose = fsm3.Fsm.GetFsmVector3("impossibleLineEndPosi");
                temp = lineOnUi.transform.TransformPoint(new Vector3(uiText.preferredWidth, -uiText.fontSize/2));
                pose.Value = new Vector3(temp.x, temp.y);

                FsmFloat lineContentWid = fsm3.Fsm.GetFsmFloat("impossibleLineContentWidth");
                lineContentWid.Value = impossibleLineContentWidth;

                RectTransform lineRect = lineOnUi.GetComponent<RectTransform>();
                // The bar starts at the content start with zero width; its full size goes to the
                // state machine. A font size of 30 gives a bar height of 42.
                selectedBar.localPosition = new Vector2(lineRect.localPosition.x + space4Width, lineRect.localPosition.y - uiText.fontSize/2);
                float bh = uiText.fontSize + 12;
                selectedBar.sizeDelta = new Vector2(0, bh);
                FsmVector2 wh1 = fsm3.Fsm.GetFsmVector2("selectedBarFullSize");
                wh1.Value = new Vector2(impossibleLineContentWidth, bh);
            }
        }
    }

    /// <summary>
    /// Advances past the current row to the next one holding a digit and queues the digit-free rows
    /// it passed to be painted green later.
    /// </summary>
    public void MoveToNextLine()
    {
        btnPrompt.SetActive(false);
        bool isValidLine = false;
        needGreenLines.Clear();
        do
        {
            currentLineIndex++;
            currentInnerIndex = 0;

            // Running past the end leaves currentLineIndex equal to the row count, which the
            // branch below treats as finished.
            if (currentLineIndex >= linesRaw.Count)
            {
                break;
            }
            string str = linesRaw[currentLineIndex];
            int ci = str.IndexOfAny(searchChar);
            if (ci >= 0)
            {
                isValidLine = true;
            }
            else
            {
                needGreenLines.Add(currentLineIndex);
            }
        }
        while(!isValidLine);


        // Replaces any pending task, so only the latest skipped rows are painted.
        this.taskInNextInputRight = delegate() 
        {
            foreach (int index in this.needGreenLines)
            {
                string str = linesRaw[index];
                GameObject lineOnUi = lines[index];
                Text uiText = lineOnUi.GetComponent<Text>();
                string s = "<color=green>" + str + "</color>";
                uiText.text = s;
            }
        };

        if (currentLineIndex < lines.Count)
        {
            // scroll
            GameObject go = lines[currentLineIndex];
            RectTransform visibleArea = scrollView.GetComponent<RectTransform>();
            Vector3 localPoint = visibleArea.InverseTransformPoint(go.transform.position);
            // Height of the new row's bottom above the view's bottom edge. For a row 180 above the
            // edge with font size 30 this gives 150, so diff is -50 and the content rises by 50.
            float yPositionInVisibleRect = localPoint.y - fontSize - visibleArea.rect.yMin;

            float diff = yPositionInVisibleRect - bottomPadding;
            if (diff < 0)
            {
                Vector3 pos = this.transform.localPosition;
                pos.y -= diff;
                this.transform.localPosition = pos;
            }
        }
        else
        {
            // The last row is done, so input stops and subtitle script 9 is marked finished.
            canInput = false;
            step.GetComponent<Step>().FinishedSubtitleScriptAtIndex(9);
        }
    }
    #endregion

    #region debug
    public void AddTODO()
    {
        StartCoroutine(AddTODOInner());
    }

    IEnumerator AddTODOInner()
    {
        string rawText = linesRaw[currentLineIndex];
        GameObject line = lines[currentLineIndex];
        Text text = line.GetComponent<Text>();

        string addedText = "// TODO: ";
        string trimmed = rawText.Trim();
        char firstLetter = trimmed[0];
        // The first non-blank character first occurs after the leading whitespace, so the insert
        // point keeps the indentation.
        int firstIndex = rawText.IndexOf(firstLetter);

        AudioManager.instance.PlayEFX("TypeTogether", true);
        for (int i = 1; i <= addedText.Length; i++)
        {
            // For "  x=1" at i = 3, this gives "  // x=1".
            string combinedText = rawText.Substring(0, firstIndex) + addedText.Substring(0, i) + rawText.Substring(firstIndex);
            text.text = combinedText;
            if (i == 2)
            {
                text.color = new Color(0, 0, 0, 0.2f);
            }
            yield return new WaitForSeconds(0.2f);
        }

        MiscUtil.SendFSMEvent(step, "CHOICE_ACT_FINISHED");
    }
    #endregion
}
