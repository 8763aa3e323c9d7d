/*
 * Runs the title screen and its editing puzzle. Normally it waits for Start; when entered with
 * isEditMode set, it begins the edit subtitle instead. The player toggles tools and clicks the
 * title to erase it, draw the localized replacement and then colour it, and each stage requires
 * the one before. Separately, the studio line in the input field must first be backspaced away.
 * After that, any typing reveals a new localized line one character per change, and completing it
 * sends STUDIO_EDIT_FINISHED to the step FSM.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class ChapterKingdomRushHomeManger : ChapterBaseManager {

	enum Tool {
		NONE,
		ERASER,
		PENCIL,
		MAGIC,
		TEXT
	}
	/// <summary>
	/// One tool is selected at a time, and clicking the selected tool again returns to NONE.
	/// </summary>
	Tool curTool = Tool.NONE;

	public GameObject startBtn;
	public GameObject step;

	public InputField studioText;
	public Text studioInnerText;
	public GameObject version;
	public GameObject eraser;
	public GameObject pencil;
	public GameObject magic;
	public GameObject textTool;

	public Click eraserClickArea;
	public Click pencilClickArea;
	public Click magicClickArea;
	public Click textToolClickArea;

	public GameObject titleClickArea;

	public AudioClip toolClickClip;
	public AudioClip eraserClip;
	public AudioClip pencilClip;

	public GameObject titleOri;

	// normal
	public GameObject titleEn;
	public GameObject titleCn;
	public GameObject titleTw;
	/// <summary>
	/// Chosen in Start by language. Child 0 is the plain drawing and child 1 the coloured version.
	/// </summary>
	GameObject newTitleRoot;
	GameObject newTitleRaw;
	GameObject newTitleColored;

	public AudioClip errorClip;

	bool everClickedStudioText = false;
	bool erased = false;
	bool drawed = false;
	bool colored = false;

	public AudioClip typeBackClip;
	public AudioClip[] typeClips;
	public AudioClip mouseClickClip;

	/// <summary>
	/// Raised while the code writes the field itself, so OnTextInputValueChanged ignores its own
	/// writes.
	/// </summary>
	bool needIgnore = false;
	/// <summary>
	/// curLength is how many characters of fullStr are shown. needDelete stays true while the
	/// player must erase the old line.
	/// </summary>
	int curLength = 0;
	string fullStr = string.Empty;
	bool needDelete = true;
	string lastShowStr;

	/// <summary>
	/// Static so it survives the scene load. Start reads and clears it, so it affects one load.
	/// </summary>
	public static bool isEditMode = false;
	public GameObject pressStart;

	void Start () {
		base.Start ();

		if (!AudioManager.instance.musicSource.isPlaying) {
			AudioManager.instance.PlayBGM ("ChopinOp9No2");
			AudioManager.instance.musicSource.loop = true;
		}

		var systemLang = LocalizeManger.getCurrentLanguage ();

		if (systemLang == SystemLanguage.ChineseSimplified) {
			newTitleRoot = titleCn;
		}
		else if (systemLang == SystemLanguage.ChineseTraditional) {
			newTitleRoot = titleTw;
		}
		else {
			newTitleRoot = titleEn;
		}

		newTitleRaw = newTitleRoot.transform.GetChild (0).gameObject;
		newTitleColored = newTitleRoot.transform.GetChild (1).gameObject;

		// edit mode
		if (isEditMode) {
			// In edit mode the Start button is disabled and the subtitle begins after one second.
			startBtn.GetComponent<Button> ().interactable = false;
			StartCoroutine (MiscUtil.DelaySeconds (1f, () => {
				InitEditMode();
			}));
		}
		else {
			StartCoroutine (MiscUtil.DelaySeconds (1f, () => {
				MiscUtil.SendFSMEvent(pressStart, "SHAKE");
			}));
		}

		isEditMode = false;

		InitStudiCopyrightText ();
	}

	void InitStudiCopyrightText() {
		studioText.interactable = false;
		needIgnore = true;
		studioText.text = LocalizeManger.GetString ("CHAPTER_KR_STUDIO_COPYRIGHT_ORI");
		needIgnore = false;
		// The field is widened to the text's preferred width plus 50 so the whole line shows. The
		// typing state is then reset to the full original string.
		var preferredWidth = studioInnerText.preferredWidth;
		var sizeDelta = MiscUtil.GetRectTransform (studioText).sizeDelta;
		sizeDelta.x = preferredWidth + 50;
		MiscUtil.GetRectTransform (studioText).sizeDelta = sizeDelta;

		fullStr = studioText.text;
		curLength = fullStr.Length;
		lastShowStr = fullStr;
	}

	void Update () {
		// The first focus of the field retires the text tool: it is hidden, its click area stops
		// working, and a click sound plays.
		if (!everClickedStudioText && studioText.isFocused) {
			everClickedStudioText = true;
			textTool.SetActive(false);
			textToolClickArea.StopWorking ();

			AudioManager.instance.PlayEFX (mouseClickClip, true);
		}
	}

	public void StartClicked() {
		SceneManager.LoadScene ("KingdomDefenceScene1");
	}

	void InitEditMode() {
		MiscUtil.SendFSMEvent (step, "BEGIN_SUBTITLE");
	}

	public void EraserClicked(Click click) {
		// Once the player has focused the studio line, their edit is kept.
		if (!everClickedStudioText)
			InitStudiCopyrightText ();
		MiscUtil.SendFSMEvent (step, "ERASER_FIRST_CLICK");

		// Switching from pencil or magic first returns that tool to its default look. The text
		// tool is left as it is.
		if (curTool != Tool.ERASER) {
			
			// back to default
			if (curTool == Tool.PENCIL) {
				MiscUtil.SendFSMEvent (pencil, "DEFAULT");
			}
			else if (curTool == Tool.MAGIC) {
				MiscUtil.SendFSMEvent (magic, "DEFAULT");
			}

			curTool = Tool.ERASER;
  			MiscUtil.SendFSMEvent (eraser, "FOCUS");
			AudioManager.instance.PlayEFX (toolClickClip, true);
		} 
		else {
			curTool = Tool.NONE;
			MiscUtil.SendFSMEvent (eraser, "DEFAULT");
		}
	}

	public void PencilClicked(Click click) {
		if (curTool != Tool.PENCIL) {
			
			// back to default
			if (curTool == Tool.ERASER) {
				MiscUtil.SendFSMEvent (eraser, "DEFAULT");
			}
			else if (curTool == Tool.MAGIC) {
				MiscUtil.SendFSMEvent (magic, "DEFAULT");
			}

			curTool = Tool.PENCIL;
			MiscUtil.SendFSMEvent (pencil, "FOCUS");
			AudioManager.instance.PlayEFX (toolClickClip, true);
		} 
		else {
			curTool = Tool.NONE;
			MiscUtil.SendFSMEvent (pencil, "DEFAULT");
		}
	}

	public void MagicClicked(Click click) {
		if (curTool != Tool.MAGIC) {
			
			// back to default
			if (curTool == Tool.ERASER) {
				MiscUtil.SendFSMEvent (eraser, "DEFAULT");
			}
			else if (curTool == Tool.PENCIL) {
				MiscUtil.SendFSMEvent (pencil, "DEFAULT");
			}

			curTool = Tool.MAGIC;
			MiscUtil.SendFSMEvent (magic, "FOCUS");
			AudioManager.instance.PlayEFX (toolClickClip, true);
		} 
		else {
			curTool = Tool.NONE;
			MiscUtil.SendFSMEvent (magic, "DEFAULT");
		}
	}


	public void TextToolClicked(Click click) {
		if (curTool != Tool.TEXT) {
			curTool = Tool.TEXT;
			MiscUtil.SendFSMEvent (textTool, "FOCUS");
			AudioManager.instance.PlayEFX (toolClickClip, true);
            // The input field can be edited only while the text tool is selected.
            studioText.interactable = true;
		}
		else {
			curTool = Tool.NONE;
			MiscUtil.SendFSMEvent (textTool, "DEFAULT");
            studioText.interactable = false;
		}
	}

	/// <summary>
	/// Stages run in order. The eraser works once and fades out the original title; the pencil
	/// needs the erase and fades in the plain new title; the magic tool needs the drawing and fades
	/// in the coloured one. A used stage stops its tool's click area and drops back to NONE. A
	/// wrong tool plays the error clip, and having no tool does nothing.
	/// </summary>
	public void TitleClicked(Click click) {
		if (curTool == Tool.ERASER && !erased) {
			erased = true;
			eraserClickArea.StopWorking ();
			curTool = Tool.NONE;

			EraseObject (titleClickArea);
			titleOri.GetComponent<Image> ().DOFade (0, 1.5f);
			titleClickArea.GetComponent<HoverShow> ().isWorking = true;
		} 
		else if (curTool == Tool.PENCIL && erased) {
			drawed = true;

			newTitleRoot.SetActive (true);
			newTitleRaw.SetActive (true);
			newTitleColored.SetActive (false);
			newTitleRaw.GetComponent<Image> ().color = new Color (1, 1, 1, 0);
			newTitleRaw.GetComponent<Image> ().DOFade (1, 1.5f);
			DrawObject (titleClickArea);

			pencilClickArea.StopWorking ();
			curTool = Tool.NONE;

			titleClickArea.GetComponent<HoverShow> ().StopWorking ();
		}
		else if (curTool == Tool.MAGIC && drawed) {
			colored = true;
			newTitleColored.GetComponent<Image> ().color = new Color (1, 1, 1, 0);
			newTitleColored.SetActive (true);
			newTitleColored.GetComponent<Image> ().DOFade (1, 3f);

			magicClickArea.StopWorking ();
			curTool = Tool.NONE;

			MiscUtil.SendFSMEvent (magic, "ACT");
			AudioManager.instance.PlayEFX (mouseClickClip, true);
		}
		else if (curTool != Tool.NONE) {
			AudioManager.instance.PlayEFX (errorClip, true);
		}
	}

    public void EraseObject(GameObject go) {

	    AudioManager.instance.PlayEFX (eraserClip, true);

        PlayMakerFSM fsm = MiscUtil.GetFSMByName(eraser, "Main");

        RectTransform rct = MiscUtil.GetRectTransform(go);
		Rect rect = rct.rect;

		float width = rect.width;
		float height = rect.height;

		// Picks three points on the target's rectangle in world space for the eraser FSM: two
		// thirds across the top edge, the bottom-left corner, and a third of the way up the right
		// edge. For a 300 by 90 rect centred on its pivot, the local points are (50,45),
		// (-150,-45) and (150,-15).
		Vector3 pt1 = rct.TransformPoint (rect.xMin + width / 3 * 2, rect.yMax, 0);
		Vector3 pt2 = rct.TransformPoint (rect.xMin, rect.yMin, 0);
		Vector3 pt3 = rct.TransformPoint (rect.xMax, rect.yMin + height / 3, 0);

        fsm.Fsm.GetFsmVector3("pt1").Value = pt1;
        fsm.Fsm.GetFsmVector3("pt2").Value = pt2;
        fsm.Fsm.GetFsmVector3("pt3").Value = pt3;
       
        MiscUtil.SendFSMEvent(eraser, "ACT");
    }

    /// <summary>
    /// Same three points as EraseObject, sent to the pencil FSM instead.
    /// </summary>
    public void DrawObject(GameObject go) {

	    AudioClip audio = pencilClip;

		AudioManager.instance.PlayEFX (audio, true);

        PlayMakerFSM fsm = MiscUtil.GetFSMByName(pencil, "Main");

        RectTransform rct = MiscUtil.GetRectTransform(go);
		Rect rect = rct.rect;

		float width = rect.width;
		float height = rect.height;

		Vector3 pt1 = rct.TransformPoint (rect.xMin + width / 3 * 2, rect.yMax, 0);
		Vector3 pt2 = rct.TransformPoint (rect.xMin, rect.yMin, 0);
		Vector3 pt3 = rct.TransformPoint (rect.xMax, rect.yMin + height / 3, 0);
        
        fsm.Fsm.GetFsmVector3("pt1").Value = pt1;
        fsm.Fsm.GetFsmVector3("pt2").Value = pt2;
        fsm.Fsm.GetFsmVector3("pt3").Value = pt3;

        MiscUtil.SendFSMEvent(pencil, "ACT");
    }

    public void OnTextInputValueChanged(string str) {
		if (needIgnore) {
			return;
		}

		var nowShowStr = lastShowStr;

		// While deleting, a change is kept only if it is shorter and passes CheckIfSubString
		// against fullStr; any other edit is undone by restoring lastShowStr. After deleting,
		// every change reveals one more character of fullStr whatever was typed, so typing with 3
		// of 10 characters shown displays the first 4.
		if (needDelete && curLength > 0) {
			if (str.Length < curLength && CheckIfSubString(str, fullStr)) {
				curLength = str.Length;
				nowShowStr = str;
				AudioManager.instance.PlayEFX (typeBackClip, true);
			}
		}
		else if (curLength < fullStr.Length) {
			curLength++;
			nowShowStr = fullStr.Substring (0, curLength);

			AudioManager.instance.PlayEFX (typeClips [Random.Range (0, typeClips.Length)], true);
		}
		else {
			nowShowStr = fullStr;
		}

		// Writing the field raises the value-changed event again, so the guard is up around the
		// write.
		needIgnore = true;
		studioText.text = nowShowStr;
		needIgnore = false;
		lastShowStr = nowShowStr;

		// delete finished
		if (curLength == 0 && needDelete) {
			needDelete = false;
			fullStr = LocalizeManger.GetString ("CHAPTER_KR_STUDIO_COPYRIGHT_NEW");
		}

		// put finished
		// only works in computer
		if (curLength == fullStr.Length && !needDelete && !Application.isMobilePlatform) {
			Debug.Log ("Haha");
			MiscUtil.SendFSMEvent (step, "STUDIO_EDIT_FINISHED");
			studioText.interactable = false;
		}
	}

	// It's easy to press confirm button on mobile
	// So we judge on after ending edit not on text change
	public void OnTextInputEndEdit(string str) {
		if (Application.isMobilePlatform && 
			curLength == fullStr.Length && !needDelete) {
			MiscUtil.SendFSMEvent (step, "STUDIO_EDIT_FINISHED");
			studioText.interactable = false;
		}
	}

	/// <summary>
	/// Walks full once from left to right, looking for each character of sub at or after the last
	/// match. The index is not advanced past a match, so repeated characters can match the same
	/// position. For example, "aa" against "ab" returns true, while "ba" against "ab" returns
	/// false. An empty sub returns true.
	/// </summary>
	public bool CheckIfSubString(string sub, string full) {
		var isSub = true;
		var tmpI = 0;
		var tmpJ = 0;

		for (; tmpI < sub.Length; ++tmpI) { 
			for (; tmpJ < full.Length; ++tmpJ) {
				if (sub[tmpI] == full[tmpJ]) {
					break;
				}
			}

			if (tmpJ == full.Length) {
				isSub = false;
				break;
			}
		}

		return isSub;
	}
}
