using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Runs queued works one at a time, in the order they were added. A work passes on only when
/// Next is called; a delay calls Next itself when its time is over.
/// </summary>
public class WorkflowManager
{
    private List<Workflow> works = new List<Workflow>();
    private int currentIndex = -1;

    public void AddWork(Workflow work)
    {
        works.Add(work);
    }

    /// <summary>
    /// A wait in frame time (a DOTween sequence, so it runs on the frame clock). Zero or less
    /// passes on at once.
    /// </summary>
    public void AddDelay(float seconds)
    {
        AddWork((WorkflowManager wm) =>
        {
            if (seconds <= 0)
            {
                wm.Next();
                return;
            }
            DOTween.Sequence()
                .AppendInterval(seconds)
                .AppendCallback(() => wm.Next());
        });
    }

    public void Begin()
    {
        currentIndex = -1;
        Next();
    }

    /// <summary>
    /// Starts the next work. Past the last one it does nothing.
    /// </summary>
    public void Next()
    {
        if (currentIndex >= works.Count)
            return;
        currentIndex++;
        if (currentIndex < works.Count)
            works[currentIndex](this);
    }
}
