/*
 * Shows a localized line in a box sized to fit it, and can type it out or erase it letter by
 * letter, firing a callback and an FSM event when done.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using PlayMakerExt;
using TowerExt;

public class TalkBox : MonoBehaviour
{
	public bool needTypewriter = false;
	public string stringID = string.Empty;
	public bool needBestFit = true;
	public float oneSideXPadding = 20f;
	public float twoSideYPadding = 60f;
	public float showAllTime = 5f;

	private string fullText;

	private Text text;
	private int curLength;
	
	// Use this for initialization
	void Start()
	{
		// Localizing only when nothing is loaded keeps a line already set up by an earlier
		// TypewriterShow.
		if(fullText == null)
			DoLocalize();
	}

	public void DoLocalize()
	{
		text = gameObject.GetComponentInChildren<Text>();
		if(text != null)
		{
			fullText = LocalizeManger.GetString(stringID);
			text.text = fullText;
			RectTransform boxTrans = gameObject.GetComponent<RectTransform>();
			//最大宽度恢复
			float maxWidth = GetComponent<RectTransform>().sizeDelta.x;
			float width = maxWidth;

			//计算对话框宽度
			if(needBestFit)
			{
				// Shrinks the box to the text plus padding but never past its current width:
				// preferred 150 with padding 20 gives 190, which stays 190 under a width of 300.
				width = Mathf.Min(text.preferredWidth + (oneSideXPadding) * 2, maxWidth);
			}

			boxTrans.sizeDelta = new Vector2(width, boxTrans.sizeDelta.y);

			//计算对话框高度
			float hei = text.preferredHeight + twoSideYPadding;
			// Height only grows, to fit the text plus padding.
			if(boxTrans.sizeDelta.y < hei)
				boxTrans.sizeDelta = new Vector2(boxTrans.sizeDelta.x, hei);

			//这个方法要放在设置过text后面，因为设置文本会影响啊显示时间
			if(needTypewriter)
				text.text = string.Empty;
		}
	}
	/// <summary>
	/// 打字
	/// </summary>
	public void TypewriterShow()
	{
		if(fullText == null)
			DoLocalize();
		curLength = 0;
		inverse = false;
		// An empty line is typed as one empty step, so the finish still fires.
		if (fullText.Length == 0)
			curLength = -1;
		float dt = 0.1f;
		// Spreads showAllTime over the letters, 5 s for 10 letters giving 0.5 s each; Max keeps an
		// empty line from dividing by zero.
		dt = showAllTime / Mathf.Max(1, fullText.Length);
		StartCoroutine(MiscUtil.DelaySeconds(dt, TypeOne));
	}

	public Action typeFinished;
	public GameObject talkFinishedFsm;
	public string talkFinishedEvent;
	private bool inverse = false;

	public void TypeOne()
	{
		if(!inverse)
			curLength ++;
		else
			curLength --;
		if(curLength <= fullText.Length && curLength >= 0)
		{
			float dt = showAllTime / fullText.Length;
			text.text = fullText.Substring(0, curLength);
			int end = inverse ? 0 : fullText.Length;
			if(curLength != end)
			{
				StartCoroutine(MiscUtil.DelaySeconds(dt, TypeOne));
			}
			else
			{
				if(typeFinished != null)
					typeFinished();
				if(talkFinishedFsm != null)
				{
					MiscUtil.SendFSMEvent(talkFinishedFsm,talkFinishedEvent);
				}
			}
		}
	}

	public void TypeEmptyBack()
	{
		// Erasing starts from whatever is shown, and each TypeOne step removes one letter until
		// none remain, then fires the same finish.
		curLength = text.text.Length;
		float dt = 0.1f;
		dt = showAllTime / fullText.Length;
		inverse = true;
		StartCoroutine(MiscUtil.DelaySeconds(dt, TypeOne));
	}

}
