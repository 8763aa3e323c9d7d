/*
 * Drives chapter steps and the WorkflowManager through frame time and checks subtitles, audio,
 * step activation and recorded FSM events at set moments. Each test builds objects under a root,
 * activates it, and advances time with Run. The tests fix the hand-on rules: a step moves on only
 * after its reading, its duration and any finish request are all done, and a workflow work starts
 * only when the previous one calls Next.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChapterFlowTests : GameTest
{
    [Fact]
    public void J06_ChapterRunsStepsInOrderWithSubtitlesAudioAndFsmEvents()
    {
        var root = Root();
        var gui = Gui(root);
        // The first step has two one-second subtitles. The second step has one and starts
        // inactive, so the chapter must switch it on.
        var first = MakeStep("Step1", root, new[] { "HOME_CONTINUE", "HOME_NEW_GAME" }, Clip("a", 1), Clip("b", 1));
        // With endByForce off, the first step ends by itself once reading is done, with no Finish
        // call.
        first.endByForce = false;
        first.autoEveryNext = true;
        Fsm(first.gameObject);
        var second = MakeStep("Step2", root, new[] { "HOME_SAVES_EMPTY" }, Clip("c", 1));
        // Timing: "Continue" shows at 0.2s and "New Game" by 1.2s. The first step is off by 2.4s,
        // and the second is on 0.5s later (its beginDelay) showing "Empty".
        second.beginDelay = 0.5f;
        second.gameObject.SetActive(false);
        Chapter<Chapter2_1Manager>(root, first, second);
        root.SetActive(true);

        Run(0.2f);
        var text = gui.GetComponentInChildren<Subtitle>(true).GetComponent<Text>();
        Assert.Equal("Continue", text.text);
        Assert.True(AudioManager.instance.subtitleSource.isPlaying);
        Run(1);
        Assert.Equal("New Game", text.text);
        Run(1.2f);
        Assert.False(first.gameObject.activeSelf);
        // Each subtitle sends a start event, then an indexed finish event, then a plain finish
        // event.
        Assert.Equal(new[] { "SubtitleReadStart_0", "SubtitleReadFinished_0", "SubtitleReadFinished", "SubtitleReadStart_1", "SubtitleReadFinished_1", "SubtitleReadFinished" }, Events(first).Where(e => e.StartsWith("SubtitleRead")));
        Run(0.5f);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal("Empty", text.text);
    }

    [Fact]
    public void StepFinishesOnlyWhenDelayReadingAndFinishRequestAreAllDone()
    {
        var root = Root();
        Gui(root);
        var step = MakeStep("Step", root, new[] { "HOME_CONTINUE" }, Clip("a", 1));
        step.duration = 2;
        var next = MakeStep("Next", root, new string[0]);
        next.gameObject.SetActive(false);
        Chapter<Chapter2_1Manager>(root, step, next);
        root.SetActive(true);

        // Finish is requested at once. With a one-second clip and a duration of 2, only the
        // duration is pending at 1.5s; by 2.5s the step has handed on.
        step.Finish();
        Run(1.5f);
        Assert.True(step.gameObject.activeSelf);   // read, finish requested, duration still running
        Run(1);
        Assert.False(step.gameObject.activeSelf);
        Assert.True(next.gameObject.activeSelf);
    }

    [Fact]
    public void StepWithEndByForceWaitsForFinishAndHandsOnOnce()
    {
        var order = new System.Collections.Generic.List<string>();
        var root = Root();
        Gui(root);
        var step = MakeStep("Step", root, new[] { "HOME_CONTINUE" }, Clip("a", 0.5f));
        // The chapter gets no steps, so this step runs only inside the workflow built below.
        Chapter<Chapter2_1Manager>(root);
        root.SetActive(true);
        var wm = new WorkflowManager();
        wm.AddWork(w => step.StepProcess(w));
        wm.AddWork(w => order.Add("after"));
        wm.Begin();
        // The 0.5s clip ended well before 2s, but the step still waits for Finish, so the next
        // work has not run.
        Run(2);
        Assert.Empty(order);
        Assert.True(step.gameObject.activeSelf);
        // Repeated Finish and InnerFinish calls let the following work run exactly once.
        step.Finish();
        step.Finish();
        step.InnerFinish();
        Assert.Equal(new[] { "after" }, order);
        Assert.False(step.GetSubtitle().activeSelf);
    }

    [Fact]
    public void WorkflowRunsWorksInOrderAndDelaysWaitInFrameTime()
    {
        var order = new System.Collections.Generic.List<string>();
        var wm = new WorkflowManager();
        // This work calls Next itself, so Begin runs it and reaches the delay in the same call.
        wm.AddWork(w => { order.Add("a"); w.Next(); });
        wm.AddDelay(1);
        wm.AddWork(w => order.Add("b"));
        wm.AddWork(w => order.Add("c"));
        wm.Begin();
        Assert.Equal(new[] { "a" }, order);
        // 0.9s is short of the one-second delay; the next 0.2s passes it and "b" runs.
        Run(0.9f);
        Assert.Equal(new[] { "a" }, order);
        Run(0.2f);
        Assert.Equal(new[] { "a", "b" }, order);   // "b" never calls Next, so "c" waits
        // The first Next starts "c"; the second, with no work left, adds nothing.
        wm.Next();
        wm.Next();
        Assert.Equal(new[] { "a", "b", "c" }, order);
    }
}
