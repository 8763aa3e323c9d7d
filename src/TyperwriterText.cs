/*
 * Types a localized line into the inherited text one letter at a step, playing a sound each step,
 * and fires a callback and an FSM event when the line is complete.
 */
using System;
using UnityEngine;

/// <summary>
/// Typerwriter text.
/// </summary>
internal class TyperwriterText : LocalizeText
{
    private string fullText;
    private bool inverse = false;
    private int curLength = 0;

    public Action typeFinished;
    public GameObject talkFinishedFsm;
    public string talkFinishedEvent;

	public float showAllTime = 2f;

	public bool clearOnShow = true;

	public AudioClip typeClip;

	private float dt;

    private void Start()
    {
        // Forwards to the base Start so its setup still runs.
        base.Start();
    }

    public void TypewriterShow()
    {
        fullText = LocalizeManger.GetString(stringID);
		if (clearOnShow) {
			text.text = string.Empty;
		}
		curLength = 0;

        string curText = text.text;
        // When the shown text is a non-blank start of the full line, typing resumes after it
        // instead of from the first letter.
        if (curLength == 0 && curText.Trim() != string.Empty && fullText.StartsWith(curText)) 
        {
            curLength = curText.Length;
        }
        // With nothing left to type, the last letter (or the empty line) is typed again, so the
        // finish still fires.
        if (curLength == fullText.Length)
            curLength--;
		dt = 0.1f;
		// The step time spreads showAllTime over the letters still to type: 2 s with 20 letters of
		// which 10 are shown gives 0.2 s each.
		dt = showAllTime / Math.Abs(fullText.Length - curLength);
        StartCoroutine(MiscUtil.DelaySeconds(dt, TypeOne));
    }

    public void TypeOne()
    {
        if (!inverse)
            curLength++;
        else
            curLength--;
        if (curLength <= fullText.Length && curLength >= 0)
        {
			AudioManager.instance.PlayEFX(typeClip, true);
			text.text = fullText.Substring(0, curLength);
            int end = inverse ? 0 : fullText.Length;
            if (curLength != end)
            {
                StartCoroutine(MiscUtil.DelaySeconds(dt, TypeOne));
            }
            else
            {
                if (typeFinished != null)
                    typeFinished();
                if (talkFinishedFsm != null)
                {
                    MiscUtil.SendFSMEvent(talkFinishedFsm, talkFinishedEvent);
                }
            }
        }
    }
}
