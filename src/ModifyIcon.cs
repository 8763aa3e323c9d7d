/*
 * Runs an icon-editing puzzle with an eraser and a pencil that the player selects and then applies
 * to click areas. curTool is the shared state. Clicking a tool selects it and returns the other
 * tool's FSM to DEFAULT, and a second click drops back to NONE. BirdClicked, NumClicked and
 * CornerClicked act only when the matching tool is held. Erasing and drawing play a sound, write
 * three points from the target rect into the tool's "Main" FSM, then send ACT. Each puzzle part
 * ends by sending ICON_1_FINISHED, ICON_2_FINISHED or ICON_3_FINISHED, and object tags record
 * which areas were already erased.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ModifyIcon : MonoBehaviour
{

	/// <summary>
	/// NONE means no tool is held, and the click handlers ignore input in that state.
	/// </summary>
	enum Tool { NONE, ERASER, PENCIL };

	public GameObject eraser;

	public GameObject pencil;

	public GameObject bird;

	public GameObject pig;

	public GameObject birdEraseActArea;

	public Click eraserClickArea;

	public Click pencilClickArea;

	public AudioClip toolClickClip;

	public AudioClip birdClickClip;

	public AudioClip eraserClip;

	public AudioClip[] pencilClips;

	public Text[] titles;

	public HoverShow[] hovers;

	public GameObject corner;

	public GameObject lblNew;

	private Tool curTool;

	/// <summary>
	/// Set when the bird is erased. The pencil acts on the bird area only after this.
	/// </summary>
	private bool eraserUsed;

	private int drawIndex;

	/// <summary>
	/// Counts erased numbers: the first erase clears the second title, and the third puts the
	/// eraser away.
	/// </summary>
	private int numEarsedCount;

	private int numChangedCount;

	// Use this for initialization
	void Start()
	{
		// Background music starts only if nothing is playing already, so re-entering the scene
		// does not restart it.
		if (!AudioManager.instance.musicSource.isPlaying)
		{
			AudioManager.instance.PlayBGM("SymphonyNo9");
			AudioManager.instance.musicSource.loop = true;
		}
	}

	// Update is called once per frame
	void Update()
	{
		UpdateHoverState();
	}

	private void UpdateHoverState()
	{
		foreach (var h in hovers)
		{
			// Hover feedback runs only while the pencil is held, and only on hovers whose tag is
			// above zero. All other hovers are stopped every frame.
			if (curTool == Tool.PENCIL && MiscUtil.MyGetTag(h.gameObject) > 0)
			{
				h.isWorking = true;
			}

			else
			{
				h.StopWorking();

			}
		}
	}

	public void EraserClicked(Click click)
	{
		if (curTool != Tool.ERASER)
		{
			// Switching directly from the pencil resets the pencil's FSM first. Only selecting a
			// tool plays the click sound; deselecting is silent.
			if (curTool == Tool.PENCIL)
			{
				MiscUtil.SendFSMEvent(pencil, "DEFAULT");

			}

			curTool = Tool.ERASER;
			MiscUtil.SendFSMEvent(eraser, "FOCUS");
			AudioManager.instance.PlayEFX(toolClickClip, true);
		}
		else
		{
			curTool = Tool.NONE;
			MiscUtil.SendFSMEvent(eraser, "DEFAULT");
		}

	}

	public void PencilClicked(Click click)
	{
		if (curTool != Tool.PENCIL)
		{
			if (curTool == Tool.ERASER)
			{
				MiscUtil.SendFSMEvent(eraser, "DEFAULT");
			}
			curTool = Tool.PENCIL;
			MiscUtil.SendFSMEvent(pencil, "FOCUS");
			AudioManager.instance.PlayEFX(toolClickClip, true);
		}
		else
		{
			curTool = Tool.NONE;
			MiscUtil.SendFSMEvent(pencil, "DEFAULT");
		}

	}

	public void BirdClicked(Click click)
	{
		// With the eraser, the bird fades out over 1.5 s, the eraser area is disabled and the area
		// is tagged 1.
		if (curTool == Tool.ERASER)
		{
			EraseObject(birdEraseActArea);

			bird.GetComponent<Image>().DOFade(0, 1.5f);

			eraserClickArea.StopWorking();
			curTool = Tool.NONE;

			eraserUsed = true;

			MiscUtil.MySetTag(click.gameObject, 1);

			titles[0].GetComponent<LocalizeText>().stringID = "CHPATER_4_2_ICON_TITLE_1_REMOVED";
			titles[0].GetComponent<LocalizeText>().UpdateLocalize();

			GetComponent<Step>().SmartHideSubtitleForIndex(2, 2);
		}
		else if (curTool == Tool.PENCIL && eraserUsed)
		{
			// The pig starts fully transparent before activation so the fade goes from 0 to 1
			// rather than popping in.
			pig.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			pig.SetActive(true);
			pig.GetComponent<Image>().DOFade(1, 1.5f);
			DrawObject(birdEraseActArea);

			pencilClickArea.StopWorking();

			curTool = Tool.NONE;

			click.gameObject.SetActive(false);

			MiscUtil.SendFSMEvent(gameObject, "ICON_1_FINISHED");
		}
	}

	public void DrawObject(GameObject go)
	{
		var clip = pencilClips[drawIndex % pencilClips.Length];
		AudioManager.instance.PlayEFX(clip, true);

		PlayMakerFSM fsm = MiscUtil.GetFSMByName(pencil, "Main");

		RectTransform t = MiscUtil.GetRectTransform(go);

		Rect rect = t.rect;
		var w = rect.width;
		var h = rect.height;

		// The points run two-thirds across the top edge, then the bottom-left corner, then
		// one-third up the right edge. For a 90 by 60 rect at origin (0,0) these are (60,60),
		// (0,0) and (90,20) before the world transform.
		var p1 = t.TransformPoint(rect.xMin + (w / 3 * 2), rect.yMax, 0);
		var p2 = t.TransformPoint(rect.xMin, rect.yMin, 0);
		var p3 = t.TransformPoint(rect.xMax, rect.yMin + (h / 3), 0);

		// pt1 to pt3 are written before ACT is sent.
		fsm.Fsm.GetFsmVector3("pt1").Value = p1;
		fsm.Fsm.GetFsmVector3("pt2").Value = p2;
		fsm.Fsm.GetFsmVector3("pt3").Value = p3;

		MiscUtil.SendFSMEvent(pencil, "ACT");
	}

	public void EraseObject(GameObject go)
	{

		AudioManager.instance.PlayEFX(eraserClip, true);

		PlayMakerFSM fsm = MiscUtil.GetFSMByName(eraser, "Main");

		RectTransform t = MiscUtil.GetRectTransform(go);

		Rect rect = t.rect;
		var w = rect.width;
		var h = rect.height;

		// Same three-point layout as DrawObject, but using the eraser's FSM and sound.
		var p1 = t.TransformPoint(rect.xMin + (w / 3 * 2), rect.yMax, 0);
		var p2 = t.TransformPoint(rect.xMin, rect.yMin, 0);
		var p3 = t.TransformPoint(rect.xMax, rect.yMin + (h / 3), 0);

		fsm.Fsm.GetFsmVector3("pt1").Value = p1;
		fsm.Fsm.GetFsmVector3("pt2").Value = p2;
		fsm.Fsm.GetFsmVector3("pt3").Value = p3;

		MiscUtil.SendFSMEvent(eraser, "ACT");

	}

	public void NumClicked(Click click)
	{
		// Tag 0 marks a number not yet erased and tag 1 one already erased, so each area goes
		// erase-then-draw once.
		if (curTool == Tool.ERASER && MiscUtil.MyGetTag(click.gameObject) == 0)
		{

			EraseObject(click.gameObject);
			// The number's Text sits on the click area's parent.
			click.transform.parent.gameObject.GetComponent<Text>().text = string.Empty;

			MiscUtil.MySetTag(click.gameObject, 1);


			numEarsedCount++;

			if (numEarsedCount == 1)
			{
				titles[1].text = string.Empty;
			}
			else if (numEarsedCount == 3)
			{
				// After the third erase the eraser is put away and its area disabled.
				curTool = Tool.NONE;
				eraserClickArea.StopWorking();
			}


		}
		else if (curTool == Tool.PENCIL && MiscUtil.MyGetTag(click.gameObject) == 1)
		{
			DrawObject(click.gameObject);

			GameObject text = click.transform.parent.gameObject;

			// The redrawn digit comes from the tag on the parent text object, not from the click
			// area.
			text.GetComponent<Text>().text = MiscUtil.MyGetTag(text) + string.Empty;

			click.gameObject.SetActive(false);

			numChangedCount++;
			if (numChangedCount == 3)
			{
				pencilClickArea.StopWorking();

				MiscUtil.SendFSMEvent(gameObject, "ICON_2_FINISHED");
				curTool = Tool.NONE;
			}

		}



	}

	public void CornerClicked(Click click)
	{
		// Only the pencil works here. The corner fades in from transparent, and the area hides
		// itself so it fires once.
		if (curTool == Tool.PENCIL)
		{
			titles[2].text = string.Empty;

			DrawObject(click.gameObject);

			corner.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			corner.SetActive(true);
			corner.GetComponent<Image>().DOFade(1, 1.5f);

			click.gameObject.SetActive(false);

			pencilClickArea.StopWorking();

			MiscUtil.SendFSMEvent(gameObject, "ICON_3_FINISHED");
		}
	}

	/// <summary>
	/// Re-enables both tool areas and resets both tool FSMs. curTool itself is left unchanged.
	/// </summary>
	public void ResetState()
	{
		eraserClickArea.isWorking = true;
		pencilClickArea.isWorking = true;

		MiscUtil.SendFSMEvent(eraser, "DEFAULT");
		MiscUtil.SendFSMEvent(pencil, "DEFAULT");

	}
}
