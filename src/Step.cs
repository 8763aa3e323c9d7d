/*
 * Runs one timed step of a scene. After beginDelay it activates itself, fires stepAction and sets
 * the camera background. It then plays a sequence of localized subtitle lines with their audio
 * clips through AudioManager's subtitle source. Each line start, audio end and script finish is
 * announced both through C# events and as PlayMaker FSM events on this object. The step ends only
 * when three flags agree: the duration has passed, the current line's audio has ended, and Finish
 * was called or endByForce is off. It then deactivates and advances the parent WorkflowManager
 * once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class Step : MonoBehaviour
{
	public float beginDelay = 0f;
	public float duration = 0f;
    public bool needSetSubtitleDIR = false;
    public bool endByForce = true;
    public bool deactiveOnDurationEnd = true;

    public DIR subtitleDir = DIR.BOTTOM;
    public bool needSetSubtitleColor = true;
    public Color subtitleColor = Color.black;
    public bool needSetCameraColor = true;
    public Color cameraColor = Color.white;

    public bool autoBeginFirstSubtitle = true;
    public bool nextNeedSubtitleBKG = true;
    public bool autoHideSubtitleOnReadfinish = true;

    /// <summary>
    /// -1 means no line has started yet; in that state PlaySubtitleAtIndex starts a line at once,
    /// whatever the audio source is doing.
    /// </summary>
    private int currentSubtitleIndex = -1;// For now just mannually move forward
    /// <summary>
    /// The per-line arrays hold 100 lines and are indexed directly by line index. A true value at
    /// index i means line i starts by itself as soon as line i-1's audio ends.
    /// </summary>
    private bool[] isNeedPlayInvokedByForce = new bool[100];
    /// <summary>
    /// Records that a line's scripted action is done, so process-finished can fire when its audio
    /// ends.
    /// </summary>
    private bool[] isScriptFinished = new bool[100];
    private bool[] needOnlySoundAndRemoveSubtitle = new bool[100];

    /// <summary>
    /// Per-line hide delay used when audio ends. A negative value, the default set in Awake, defers
    /// to autoHideSubtitleOnReadfinish. 0 hides at once. A positive value hides after that many
    /// seconds if no line is playing by then.
    /// </summary>
    private float[] customizedHideSubtitleOnReadFinish = new float[100];

    

    #region components

    private PlayMakerFSM fsm;

    public GameObject subtitle;
    private Text subtitleText;
    private Text descText;
    private GameObject subtitleBKGWhite;
    private GameObject bell;

    private Camera mainCamera;

    #endregion

    #region settings

    public string[] subtitleStrIDs;
    public AudioClip[] subtitleAudioClips;
    public bool[] customizedPlayNext;

    public bool needDelayDeactivate = false;
#endregion

    #region callbacks
    public event Action<int> subtitleProcessFinished;
    public event Action<int> subtitleReadFinished;
    public event Action<int> subtitleReadStarted;
    #endregion


    [Serializable]
    public class StepAction : UnityEvent<Step> { }
    public StepAction stepAction = new StepAction();

    #region private variables

    private WorkflowManager parentWM;
    private WorkflowManager selfWM;
    /// <summary>
    /// delayIsOver, subtitleReadOver and finishByForceInvoked must all be true before
    /// CheckIfNeedInnerFinish calls InnerFinish.
    /// </summary>
    private bool finishByForceInvoked;
    private bool delayIsOver;
    private bool subtitleReadOver;

    public bool autoEveryNext = false;

    // next will append text to previous one
    private bool isNextAppendMode = false;

    private ChapterBaseManager chapterManager;

    /// <summary>
    /// Guards InnerFinish, so the parent workflow is advanced only once.
    /// </summary>
    private bool everFinished = false;

#endregion


    public void SetNextAppendMode(bool b)
    {
        isNextAppendMode = b;
    }

    void LoadClipsByLang()
    {
        MiscUtil.RefreshAudioToLocal(subtitleAudioClips);
    }
    void Awake()
    {
    	LoadClipsByLang();
        // Awake needs objects tagged CanvasGUIPixel, MainCamera and ChapterManager. The GUI
        // lookups include inactive children, and the public subtitle field is replaced by the one
        // found here.
        GameObject gui = GameObject.FindGameObjectWithTag("CanvasGUIPixel");
        subtitle = gui.GetComponentInChildren(typeof(Subtitle),true).gameObject;
        subtitleText = subtitle.GetComponent<Text>();
        subtitleBKGWhite = subtitle.GetComponentInChildren<Image>(true).gameObject;
        descText = gui.GetComponentInChildren(typeof(BellDescText),true).GetComponent<Text>();
        bell = gui.GetComponentInChildren(typeof(Bell),true).gameObject;

        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        fsm = gameObject.GetComponent<PlayMakerFSM>();
        for(int i=0;i<isScriptFinished.Length;i++)
        {
            isScriptFinished[i] = false;
        }

        for(int i=0;i<customizedHideSubtitleOnReadFinish.Length;i++)
        {
            customizedHideSubtitleOnReadFinish[i] = -1;
        }

        for(int i=0;i<isNeedPlayInvokedByForce.Length;i++)
        {
            isNeedPlayInvokedByForce[i] = false;
            // Lines within subtitleStrIDs default to autoEveryNext, and customizedPlayNext below
            // then overrides the first entries one by one.
            if(i < subtitleStrIDs.Length)
                isNeedPlayInvokedByForce[i] = autoEveryNext;
        }

        chapterManager = GameObject.FindGameObjectWithTag("ChapterManager").GetComponent<ChapterBaseManager>();

        if(customizedPlayNext != null)
        {
            for(int i=0;i<customizedPlayNext.Length;i++)
            {
                isNeedPlayInvokedByForce[i] = customizedPlayNext[i];
            }
        }
    }

    public void SetIsNeedPlayInvokedByForceAtIndex(int i,bool isTrue)
    {
        if(i < isNeedPlayInvokedByForce.Length)
            isNeedPlayInvokedByForce[i] = isTrue;
    }

	// Use this for initialization
	void Start () {
	}




    // Called by outer script
    public void StepProcess(WorkflowManager parent)
    {
        parentWM = parent;

        // A new WorkflowManager is built on each call. It runs the begin delay, then the start
        // work, then the optional duration delay, then the work that marks the delay over.
        selfWM = new WorkflowManager();
        selfWM.AddDelay(beginDelay);

        selfWM.AddWork(new Workflow((WorkflowManager wm) => {
            gameObject.SetActive(true);
            if(stepAction != null)
                stepAction.Invoke(this);

            if (needSetCameraColor)
                mainCamera.backgroundColor = cameraColor;

            // With no clips there is no audio to wait for, so the audio gate opens immediately.
            if (subtitleAudioClips.Length > 0)
            {
                if (autoBeginFirstSubtitle)
                    PlayNextSubtitleAudioClip();
            }
            else
                subtitleReadOver = true;

            // not to wait, just send finish to me
            if (!endByForce)
                finishByForceInvoked = true;

            // A zero or negative duration means no time gate, so the flag is set here rather than
            // by the last work item.
            if( duration <= 0 )
                delayIsOver = true;

            wm.Next();
        }
        ));
        

        if (duration > 0)
        {
            selfWM.AddDelay(duration);
        }

        // This last work does not call wm.Next, so selfWM stops here while the step waits for the
        // other flags.
        selfWM.AddWork(new Workflow((WorkflowManager wm)=>{
            delayIsOver = true;
            CheckIfNeedInnerFinish();
        }
        ));

        selfWM.Begin();
    }

    // check if all conditions are met to end,begin end process
	public void Finish()
    {
        finishByForceInvoked = true;
        CheckIfNeedInnerFinish();
    }

    public void CheckIfNeedInnerFinish()
    {
        if (delayIsOver && subtitleReadOver && finishByForceInvoked)
        {
            InnerFinish();
        }
    }
    public void InnerFinish()
    {
        // Calls after the first return at once, so deactivation and parentWM.Next happen only
        // once.
        if (everFinished)
            return;

        everFinished = true;
        if (deactiveOnDurationEnd)
        {
            
			// With needDelayDeactivate, the object is turned off 0.1 seconds later by a coroutine
			// started on itself.
			if (needDelayDeactivate)
				StartCoroutine(MiscUtil.DelaySeconds(0.1f, () => 
					{
                        gameObject.SetActive(false);
			        }));
			else
                gameObject.SetActive(false);
        }
        subtitle.SetActive(false);

        parentWM.Next();//auto next
    }

    
    void Update () {
        //check audio is over
        // try trigger next

        if (justPlayed && ! AudioManager.instance.subtitleSource.isPlaying)
        {
            // justPlayed makes this branch run once per started line, on the first frame the
            // subtitle source is silent.
            justPlayed = false;

            float delay = customizedHideSubtitleOnReadFinish[currentSubtitleIndex];

            // 0的话立即hide
            if (delay == 0 || (autoHideSubtitleOnReadfinish && delay < 0))
                subtitle.SetActive(false);
            else if (delay > 0)
            {
                // The callback checks the source again, so a line started during the delay keeps
                // its text visible.
                MiscUtil.DelaySeq(delay, () => 
                {
                    if (!AudioManager.instance.subtitleSource.isPlaying)
                        subtitle.SetActive(false);
                });
            }

            // Set before the handler, so a next line it starts keeps reading from counting as over.
            subtitleReadOver = true;
            SubtitleReadFinished(currentSubtitleIndex);
            CheckIfNeedInnerFinish();
        }
	}

    bool justPlayed = false;






    public void PlayNextSubtitleAudioClip(bool needSubtitleBKG)
    {
        nextNeedSubtitleBKG = needSubtitleBKG;
        PlayNextSubtitleAudioClip();
    }



    public void PlaySubtitleAtIndexDirectly(int index)
    {
        // Stopping the shared source first lets the silence check in PlaySubtitleAtIndex pass, so
        // the requested line starts now instead of waiting.
        AudioManager.instance.subtitleSource.Stop();
        PlaySubtitleAtIndex(index);
    }
    public void PlaySubtitleAtIndex(int index)
    {
        // 没读完强制跳出
        if(currentSubtitleIndex >= 0 && currentSubtitleIndex+1 == index)
        {
            // Jumping to the line right after the current one counts as finishing the current
            // line's script.
            FinishedSubtitleScript();
        }
        // The flag for index 0 is left untouched. If audio is still playing, this flag lets
        // SubtitleReadFinished start the line when it is the next one.
        if(index > 0 && index < isNeedPlayInvokedByForce.Length)
            isNeedPlayInvokedByForce[index] = true;




        if ( currentSubtitleIndex == -1 )
        {
            InnerPlayNextSubtitleAudioClip(index);
        }
        else if (!AudioManager.instance.subtitleSource.isPlaying)
        {
            InnerPlayNextSubtitleAudioClip(index);
        }
    }



    public void PlayNextSubtitleAudioClip()
    {
        PlaySubtitleAtIndex(currentSubtitleIndex+1);
    }

    public void FinishedSubtitleScript()
    {
        if(currentSubtitleIndex < isScriptFinished.Length && currentSubtitleIndex >= 0 )
            isScriptFinished[currentSubtitleIndex] = true;

        if(AudioManager.instance.subtitleSource.isPlaying)
        {// 音频没播完，等播完了再next
        }
        else
        {
            // While audio is playing, process-finished is sent later by SubtitleReadFinished once
            // the audio ends, unless the next line is set to start by itself.
            SutitleProcessFinished(currentSubtitleIndex);
        }
    }
    public void FinishedSubtitleScriptAtIndex(int index)
    {
        if( index < isScriptFinished.Length && index >= 0 )
            isScriptFinished[index] = true;

        if(AudioManager.instance.subtitleSource.isPlaying)
        {// 音频没播完，等播完了再next
        }
        else
        {
            // For any other index, only the flag is stored; it is read when that line's audio
            // ends.
            if(index == currentSubtitleIndex)
                SutitleProcessFinished(currentSubtitleIndex);
        }
    }

    public bool needRemoveSubtitleBackgoundColor = false;
    public void RemoveSubtitleBackgoundColor()
    {
        needRemoveSubtitleBackgoundColor = true;
    }

    public void SetSubtitleStr(string str)
    {
        subtitleText.text =str;
        if(needSetSubtitleColor)
        {

            subtitleText.color = subtitleColor;
            descText.color = subtitleColor;

            var c = subtitleColor;
            // The bell takes the subtitle color but keeps its own alpha.
            c.a = bell.GetComponent<Image>().color.a;
            bell.GetComponent<Image>().color = c;
        }

        if(nextNeedSubtitleBKG)
        {
            subtitleBKGWhite.SetActive(true);
            subtitle.GetComponent<Subtitle>().UpdateWhite();
            // The background contrasts with the text: white behind black text, black behind any
            // other color. A pending RemoveSubtitleBackgoundColor request makes it transparent
            // once, then resets.
            if(subtitleText.color == Color.black)
                subtitleBKGWhite.GetComponent<Image>().color = Color.white;
            else
                subtitleBKGWhite.GetComponent<Image>().color = Color.black;
            if(needRemoveSubtitleBackgoundColor)
            {
                subtitleBKGWhite.GetComponent<Image>().color = new Color(0,0,0,0);
                needRemoveSubtitleBackgoundColor = false;
            }
        }
        else
        {
            subtitleBKGWhite.SetActive(false);
        }
        Subtitle comp = subtitle.GetComponent<Subtitle>();
        if( comp != null )
        {
            if(needSetSubtitleDIR)
                comp.ChangeDIR(subtitleDir);
        }
    }


    public void InnerPlayNextSubtitleAudioClip(int index)
    {
        currentSubtitleIndex = index;

        // currentSubtitleIndex is updated even past the end of either array; in that case nothing
        // is shown or played, and justPlayed stays as it was.
        if (subtitleStrIDs.Length <= currentSubtitleIndex || subtitleAudioClips.Length <= currentSubtitleIndex )
        {
            return;
        }
        
        string str = subtitleStrIDs[currentSubtitleIndex];
        AudioClip ac = subtitleAudioClips[currentSubtitleIndex];

        if (!string.IsNullOrEmpty(str))
        {
            subtitle.SetActive(true);
            string sStr = LocalizeManger.GetString(str);
            if( isNextAppendMode && currentSubtitleIndex > 0 )
            {
                string appended = LocalizeManger.GetString(subtitleStrIDs[currentSubtitleIndex-1]);
                sStr = appended + "\r\n" + sStr;
            }
            SetSubtitleStr(sStr);
            
        }

        SubtitleReadStart(currentSubtitleIndex);
        AudioManager.instance.PlaySubtitle(ac);//auto begin audio
        justPlayed = true;

        subtitleReadOver = false;
        // This line's auto-start flag is consumed once it plays.
        isNeedPlayInvokedByForce[currentSubtitleIndex] = false;
    }
    public void SubtitleReadStart(int index)
    {
        if (subtitleReadStarted != null)
            subtitleReadStarted(index);
        foreach(PlayMakerFSM fsm in gameObject.GetComponents<PlayMakerFSM>())
        {
            // Events go to every PlayMakerFSM on this object and carry the index, for example
            // SubtitleReadStart_2.
            fsm.Fsm.Event("SubtitleReadStart_" + index);
        }
    }
    public void SubtitleReadFinished(int index)
    {
        foreach(PlayMakerFSM fsm in gameObject.GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("SubtitleReadFinished_" + index);
            fsm.Fsm.Event("SubtitleReadFinished");
        }
        if (subtitleReadFinished != null)
            subtitleReadFinished(index);

        // Reads the flag of the following line. Auto-start happens only if index is still the
        // current line.
        if(isNeedPlayInvokedByForce[index + 1])
        {// 命令进入下句话
            if(currentSubtitleIndex == index)
                PlayNextSubtitleAudioClip();
        }
        else
        {// 等命令
            // Without auto-start, process-finished fires now only if the script already marked
            // this line done; otherwise a later FinishedSubtitleScript call sends it.
            if (isScriptFinished[index])
            {
                SutitleProcessFinished(index);
            }
        }

    }
    public void SutitleProcessFinished(int index)
    {
        if (subtitleProcessFinished != null)
        {
            subtitleProcessFinished(index);
        }
        foreach(PlayMakerFSM fsm in gameObject.GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("SubtitleProcessFinished_" + index);
            fsm.Fsm.Event("SubtitleProcessFinished");
        }
    }



    public float GetAudioLength()
    {
        if(subtitleAudioClips == null)
        {
            return 0;
        }
        // Adds up all clip lengths in seconds; for example, clips of 2.5 and 4 seconds give 6.5.
        float f = 0;
        for(int i=0;i<subtitleAudioClips.Length;i++)
        {
            f += subtitleAudioClips[i].length;
        }
        return f;
    }


    public void StopSubtitle()
    {
    }
    public void ResumeSubtitle()
    {
    }

    public void ShowBell()
    {
        chapterManager.ShowBell();
    }

    public int getCurrentSubtitleIndex()
    {
        return currentSubtitleIndex;
    }

    public GameObject GetSubtitle()
    {
        return subtitle;
    }

    public void SmartHideCurrentSubtitle(float delay)
    {
        SmartHideSubtitleForIndex(currentSubtitleIndex,delay);
    }
    // 0的话立即hide
    public void SmartHideSubtitleForIndex(int index,float delay)
    {
        // Update uses this value when the current line's audio ends. With the source silent and
        // index current, the subtitle is hidden now, whatever the delay.
        customizedHideSubtitleOnReadFinish[index] = delay;
        if(AudioManager.instance.subtitleSource.isPlaying)
        {
        }
        else
        {
            if(currentSubtitleIndex == index)
                subtitle.SetActive(false);
        }
    }
}
