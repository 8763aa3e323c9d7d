/*
 * Drives a social-feed scene: it swaps the comment and repost buttons, blanks one input field on
 * every change, and turns typing in a second field into a one-character-per-change reveal of a
 * fixed localized sentence. When the reveal starts and when it completes, events are sent to
 * zhihuFSM. Start also builds the quoted post text and starts the background music if none is
 * playing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Chapter1_4Manager : ChapterBaseManager
{
    public GameObject repostBtn;
    public GameObject commentBtn;

    public InputField box;

    /// <summary>
    /// Set while box2.text is written from code, so the change callback that this write triggers
    /// returns early.
    /// </summary>
    bool needIgnore;
    public InputField box2;

    public PlayMakerFSM zhihuFSM;

    public Text originalWeiboText;

    // zhihu comment
    int nextLength = 1;
    string fullStr = string.Empty;
    string currentStr = string.Empty;

    // weibo comment
    public GameObject[] otherComments;
    public GameObject myComment;

    void Start()
    {
        base.Start();

        // pc user need to play 1-2 first
        if (!AudioManager.instance.musicSource.isPlaying)
        {
            AudioManager.instance.PlayBGM("ChopinOp9No2");
            AudioManager.instance.musicSource.loop = true;
        }

        fullStr = LocalizeManger.GetString("CHAPTER_1_4_25");

        CombineText();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void TimelineCommentClicked()
    {
        // exchange pos

        float dt = 0.5f;

        // warn: must put pos after MoveX
        commentBtn.transform.DOLocalMoveX(repostBtn.transform.localPosition.x, dt);
        repostBtn.transform.DOLocalMoveX(commentBtn.transform.localPosition.x, dt);
    }

    public void OnTextInputValueChanged(string str)
    {
        // Clearing on each change keeps box empty whatever is typed.
        box.text = string.Empty;
    }

    /// <summary>
    /// Whatever the user types is discarded; each change shows the first nextLength characters of
    /// fullStr. Example: with a 5-character fullStr, the first change shows 1 character and fires
    /// INPUT_BEGIN, and the fifth shows all 5 and fires TEXT_INPUT_OK. Later changes keep showing
    /// all 5 and fire TEXT_INPUT_OK again.
    /// </summary>
    public void OnTextInputValueChanged2(string str)
    {
        if (needIgnore)
        {
            return;
        }

        string tmp = string.Empty;

        if (nextLength > fullStr.Length)
        {
            nextLength = fullStr.Length;
        }

        for (int i = 0; i < nextLength; i++)
        {
            tmp = fullStr.Substring(0, nextLength);
        }

        needIgnore = true;
        box2.text = tmp;
        needIgnore = false;

        currentStr = tmp;

        if (nextLength == fullStr.Length)
        {
            zhihuFSM.Fsm.Event("TEXT_INPUT_OK");
        }

        if (nextLength == 1)
        {
            zhihuFSM.Fsm.Event("INPUT_BEGIN");
        }

        nextLength++;
    }

    public void LoadNext()
    {
        SceneManager.LoadScene("Chapter_sisyphus");
    }

    void CombineText()
    {
        // combine
        string str = "@" + LocalizeManger.GetString("CHAPTER_1_4_STAUS_TITLE_1") + "\n\r"
            + LocalizeManger.GetString("CHAPTER_1_4_STAUS_CONTENT_1");

        originalWeiboText.text = str;
    }
}
