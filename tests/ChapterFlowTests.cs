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
        var first = MakeStep("Step1", root, new[] { "HOME_CONTINUE", "HOME_NEW_GAME" }, Clip("a", 1), Clip("b", 1));
        first.endByForce = false;
        first.autoEveryNext = true;
        Fsm(first.gameObject);
        var second = MakeStep("Step2", root, new[] { "HOME_SAVES_EMPTY" }, Clip("c", 1));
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
        Assert.Equal(new[] { "SubtitleReadStart_0", "SubtitleReadFinished_0", "SubtitleReadFinished", "SubtitleReadStart_1", "SubtitleReadFinished_1", "SubtitleReadFinished" }, Events(first).Where(e => e.StartsWith("SubtitleRead")));
        Run(0.5f);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal("Empty", text.text);
    }
}
