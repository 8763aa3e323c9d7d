/*
 * Plays through the first chapter's scenes and the Sisyphus hill in frame time. The scenes covered
 * are the eye that opens under a held mouse button, the alarm picker, the school run with jumps
 * and respawns, the typed comment, and the rock climb that saves progress and loads the next
 * scene. Each test assembles the objects a chapter manager expects under a root and activates it.
 * It then feeds input through Host or sends collision messages, and checks positions, scales,
 * events and the active scene's name after exact spans of time. Dispose restores the static
 * chapterIndex that Hill writes.
 */
using System.Linq;
using Picker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ChapterOneTests : GameTest, System.IDisposable
{
    /// <summary>
    /// xUnit calls Dispose after each test, so a chapterIndex set by Hill does not carry into the
    /// next test.
    /// </summary>
    public void Dispose() { ChapterSisyphusManager.chapterIndex = 1; }

    static string SceneName() { return SceneManager.GetActiveScene().name; }
    static float ScaleY(Component c) { return c.transform.localScale.y; }
    /// <summary>
    /// Each tick is 0.02s, so 20 ticks are 0.4s.
    /// </summary>
    static void Ticks(int n) { Host.RunFrames(n, 0.02f); }
    static GameObject At(GameObject go, float x, float y = 0) { go.transform.position = new Vector3(x, y, 0); return go; }

    /// <summary>
    /// The three time sprites are one per eye stage; J09 checks that each stage shows its own
    /// sprite.
    /// </summary>
    static EyeControl Eye(GameObject parent)
    {
        var eye = Make("Ellipse", parent).AddComponent<EyeControl>();
        eye.skipBtn = UI("Skip", parent, typeof(Button)).GetComponent<Button>();
        eye.skipBtn.onClick.AddListener(eye.SkipClicked);
        eye.blurWhite = Make("BlurWhite", parent, typeof(SpriteRenderer));
        eye.timeImage = Make("Time", parent).AddComponent<SpriteRenderer>();
        eye.timeSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        return eye;
    }

    [Fact]
    public void J09_HoldOpensEyeThreeStagesAlarmLoopsThenChapter1_2()
    {
        var root = Root();
        Gui(root);
        var m = Make("Chapter1_1", root).AddComponent<Chapter1_1Manager>();
        m.steps = new[] { Make("Step1", root), Make("Step2", root), Make("Step3", root) };
        foreach (var s in m.steps.Skip(1)) s.SetActive(false);
        m.eye = Make("Eye", root);
        var eye = Eye(m.eye);
        m.ellipse = eye.gameObject;
        m.eye.SetActive(false);
        m.alarm = Make("Alarm", root, typeof(Animator));
        m.blackPannel = UI("Black", root, typeof(Image));
        m.alarmClip = Clip("Alarm", 2);
        m.alarmInterval = 1;
        // This list is read once and keeps growing as the animator receives triggers, so later
        // counts compare against it.
        var triggers = m.alarm.GetComponent<Animator>().triggers;
        root.SetActive(true);

        // In the first 1.4s the alarm animator gets two alarm triggers, then normal.
        Run(1.4f);
        var efx = AudioManager.instance.efxSource;
        Assert.Equal(new[] { "alarm", "alarm", "normal" }, triggers);
        // Each stage waits for its time sprite, holds the mouse 2s to open the eye to 0.95, and
        // clicks skip. The eye then closes to 0.01 within 1.1s. The alarm sound is still playing
        // after the first two stages only.
        for (int stage = 0; stage < 3; stage++)
        {
            Run(stage == 2 ? 5.5f : 7);
            Assert.Same(eye.timeSprites[stage], eye.timeImage.sprite);
            Host.SetMouseButton(0, true);
            Run(2);
            Host.SetMouseButton(0, false);
            Run(0.2f);
            Assert.Equal(0.95f, ScaleY(eye), 4);
            Click(eye.skipBtn.gameObject);
            Run(1.1f);
            Assert.Equal(0.01f, ScaleY(eye), 4);
            Assert.Equal(stage < 2, efx.isPlaying);
            // After the third stage there is no next step to check, so the loop stops here.
            if (stage == 2) break;
            Run(2);
            Assert.False(m.eye.activeSelf);
            Assert.True(m.steps[stage + 1].activeSelf);
        }
        // The alarm count is frozen once the last stage ends. No ring is added in the next 1.5s,
        // and the scene becomes Chapter1_2 between 1.5s and 2s.
        int rings = triggers.Count(t => t == "alarm");
        Assert.Equal(1f, efx.volume);
        Run(1.5f);
        Assert.Equal(rings, triggers.Count(t => t == "alarm"));
        Assert.NotEqual("Chapter1_2", SceneName());
        Run(0.5f);
        Assert.Equal("Chapter1_2", SceneName());
    }

    [Fact]
    public void EyeSkipButtonOnlyAboveThresholdAndOffAfterAClickUntilInit()
    {
        var root = Root();
        var eye = Eye(root);
        int skipped = 0, finished = 0;
        eye.eyeSkipClicked += () => skipped++;
        eye.eyePartFinished += t => finished++;
        eye.Init(0);
        root.SetActive(true);

        // 20 held ticks reach scale 0.21 with skip still off; 4 more ticks turn skip on.
        Host.SetMouseButton(0, true);
        Ticks(20);
        Assert.Equal(0.21f, ScaleY(eye), 4);
        Assert.False(eye.skipBtn.interactable);
        Ticks(4);
        Assert.True(eye.skipBtn.interactable);
        // Releasing turns skip off again within 2 ticks, and 20 more ticks close the eye back to
        // 0.01.
        Host.SetMouseButton(0, false);
        Ticks(2);
        Assert.Equal(0.21f, ScaleY(eye), 4);
        Assert.False(eye.skipBtn.interactable);
        Ticks(20);
        Assert.Equal(0.01f, ScaleY(eye), 4);

        // 100 held ticks open the eye fully. Ten ticks after release the scale is 0.95 and the
        // blur's alpha is 0.05.
        Host.SetMouseButton(0, true);
        Ticks(100);
        Host.SetMouseButton(0, false);
        Ticks(10);
        Assert.Equal(0.95f, ScaleY(eye), 4);
        Assert.Equal(0.05f, eye.blurWhite.GetComponent<SpriteRenderer>().color.a, 4);
        // One tick after the click, skip is off. 55 ticks later the skip and part-finished events
        // have fired once each and the eye is closed.
        Click(eye.skipBtn.gameObject);
        Ticks(1);
        Assert.False(eye.skipBtn.interactable);
        Ticks(55);
        Assert.Equal((1, 1), (skipped, finished));
        Assert.Equal(0.01f, ScaleY(eye), 4);

        // Init with the next index turns skip back on, again after 24 held ticks.
        eye.Init(1);
        Host.SetMouseButton(0, true);
        Ticks(24);
        Assert.True(eye.skipBtn.interactable);
    }

    /// <summary>
    /// The intro step ends by itself, and AlarmSet starts inactive with its stepAction calling
    /// Step_AlarmSet. The step is handed back through the out parameter so tests can read its FSM
    /// events.
    /// </summary>
    Chapter1_2Manager AlarmScene(out Step set)
    {
        var root = Root();
        var gui = Gui(root);
        var intro = MakeStep("Intro", root, new string[0]);
        intro.endByForce = false;
        set = MakeStep("AlarmSet", root, new string[0]);
        Fsm(set.gameObject);
        set.gameObject.SetActive(false);
        var m = Chapter<Chapter1_2Manager>(root, intro, set);
        set.stepAction.AddListener(m.Step_AlarmSet);
        m.hourColumn = Make("Hours", root).AddComponent<MassivePickerScrollRect>();
        m.minuteColumn = Make("Minutes", root).AddComponent<MassivePickerScrollRect>();
        m.tickClip = Clip("Tick", 0.1f);
        m.bellDesc = gui.GetComponentInChildren<BellDescText>(true).gameObject;
        m.bellDesc.SetActive(false);
        root.SetActive(true);
        return m;
    }

    /// <summary>
    /// Sets the column's velocity, then calls the handler as a scroll would. Velocity 0 marks the
    /// column as at rest.
    /// </summary>
    static void Scroll(MassivePickerScrollRect column, System.Action<Vector2> scrolled, float velocity)
    {
        column.velocity = new Vector2(0, velocity);
        scrolled(Vector2.zero);
    }

    [Fact]
    public void J10_SixOClockHeldASecondCompletesTheAlarmStep()
    {
        var m = AlarmScene(out var set);
        // The bell appears by 1.6s with a static trigger; its description shows by 3.1s.
        Run(1.6f);
        Assert.True(m.bell.activeSelf);
        Assert.Equal(new[] { "static" }, m.bell.GetComponent<Animator>().triggers);
        Run(1.5f);
        Assert.True(m.bellDesc.activeSelf);

        Scroll(m.hourColumn, m.OnHourScrolled, -400);
        // Selecting hours 1 to 6 while the column still moves plays the tick clip.
        for (int h = 1; h <= 6; h++)
        {
            m.OnHourSelected(h);
            Host.RunFrames(3);
        }
        Assert.Equal("Tick", AudioManager.instance.efxSource.source.clip.name);
        // Once the hour column rests on 6, completion comes about a second later: there is no
        // event at 0.9s, and there is one at 1.1s. Only one event arrives, even 2s after that.
        Scroll(m.hourColumn, m.OnHourScrolled, 0);
        Run(0.9f);
        Assert.Empty(Events(set));
        Run(0.2f);
        Assert.Equal(new[] { "ALARM_SET_COMPLETE" }, Events(set));
        Assert.False(m.bell.activeSelf);
        Assert.False(m.bellDesc.activeSelf);
        Run(2);
        Assert.Single(Events(set));
    }

    [Fact]
    public void AlarmCountsOnlyAtRestOnSixStillSetASecondLater()
    {
        var m = AlarmScene(out var set);
        // Hour 6 is picked while moving and then rests. The minute column then moves to 1, so the
        // first 1.2s wait gives no event.
        Scroll(m.hourColumn, m.OnHourScrolled, -400);
        m.OnHourSelected(6);
        Run(1.2f);
        Scroll(m.hourColumn, m.OnHourScrolled, 0);
        Run(0.5f);
        Scroll(m.minuteColumn, m.OnMinuteScrolled, 200);
        m.OnMinuteSelected(1);
        Run(1.2f);
        Assert.Empty(Events(set));
        // The one-second hold counts from when both columns rest on 6:00. There is nothing at 0.5s
        // and an event at 1.1s.
        m.OnMinuteSelected(0);
        Scroll(m.minuteColumn, m.OnMinuteScrolled, 0);
        Run(0.5f);
        Assert.Empty(Events(set));
        Run(0.6f);
        Assert.Equal(new[] { "ALARM_SET_COMPLETE" }, Events(set));
    }

    /// <summary>
    /// Part3 stands at x 30 and the hidden brick at (45, 3). The student prefab sits under an
    /// inactive holder. Save points are at x 0, 8, 16 and 40; deaths in these tests respawn at 16
    /// and 40, two units up.
    /// </summary>
    Chapter1_3Manager School(out Step step)
    {
        var root = Root();
        Gui(root, Clip("ChopinOp9No2", 60));
        step = MakeStep("Script", root, new[] { "HOME_CONTINUE" }, Clip("s0", 1));
        Fsm(step.gameObject);
        var m = Chapter<Chapter1_3Manager>(root, step);
        m.player = Make("Player", root, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(PlayerController));
        m.part3 = At(Make("Part3", root), 30);
        m.unknownBrick = At(Make("UnknownBrick", root, typeof(SpriteRenderer)), 45, 3);
        m.unknownBrick.GetComponent<SpriteRenderer>().enabled = false;
        m.btns = Make("Btns", root);
        m.pcBtns = Make("PcBtns", root);
        var holder = Make("Prefabs", root);
        holder.SetActive(false);
        m.studentPrefab = Make("Student", holder, typeof(SpriteRenderer));
        m.studentLayer = Make("Students", root);
        Make("Door", root).tag = "Door";
        foreach (var x in new[] { 40, 0, 16, 8 }) At(Make("SavePoint", root), x).tag = "SavePoint";
        root.SetActive(true);
        return m;
    }

    /// <summary>
    /// A string names a new collider object made for the call; a GameObject is used as given.
    /// SendMessage reaches every component on the player that has the handler.
    /// </summary>
    static void Touch(GameObject player, object place, bool trigger)
    {
        var other = place as GameObject ?? Make((string)place, null, typeof(BoxCollider2D));
        if (trigger) player.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
        else player.SendMessage("OnCollisionEnter2D", new Collision2D(other));
    }

    [Fact]
    public void J11_RunJumpAtThreeMovesPart3StudentsWalkAndDeathRespawns()
    {
        var m = School(out var step);
        var pc = m.player.GetComponent<PlayerController>();
        Host.RunFrames(1);
        var student = m.studentLayer.transform.GetChild(0);
        float gap = student.position.x;
        // The first student spawns 7 to 9 units from the origin at y -2.27 and z -3. Its x scale
        // has the opposite sign to its side.
        Assert.InRange(System.Math.Abs(gap), 7f, 9f);
        Assert.Equal(new Vector3(gap, -2.27f, -3), student.position);
        Assert.Equal(new Vector3(0.8f * -Mathf.Sign(gap), 0.8f, 1), student.localScale);
        Run(1.6f);
        Assert.True(m.pcBtns.activeSelf);
        Assert.True(m.studentLayer.transform.childCount > 1);

        // Holding right for 4s sends FIRST_MOVE and brings the player to x 19.9. By then the first
        // student is destroyed, which Unity's overloaded null check reports.
        Host.SetAxis("Horizontal", 1);
        Run(4);
        Host.SetAxis("Horizontal", 0);
        Assert.Contains("FIRST_MOVE", Events(step));
        Assert.True(student == null);
        Assert.Equal(19.9f, m.player.transform.position.x, 2); // a fixed step runs before the first Update sets the velocity
        // A jump from about 19.9 moves part3 from 30 to 34; touching Ground lands the player.
        Press(KeyCode.Space);
        Run(0.6f);
        Assert.Equal(34f, m.part3.transform.position.x, 4);
        Touch(m.player, "Ground", false);

        // Death sets isDead, respawns at (16, 2) and puts part3 back at 30. After 1.7s the player
        // is alive again and fully opaque.
        Touch(m.player, "DeadZone", true);
        Assert.True(pc.isDead);
        Assert.Equal(new Vector3(16, 2, 0), m.player.transform.position);
        Assert.Equal(new Vector3(30, 0, 0), m.part3.transform.position);
        Run(1.7f);
        Assert.False(pc.isDead);
        Assert.Equal(1f, m.player.GetComponent<SpriteRenderer>().color.a);

        // AutoZone carries the player to x 20.9 in one second. EndZone then holds the player still
        // and finishes the step's seventh subtitle process.
        Touch(m.player, "AutoZone", true);
        Run(1);
        Assert.Equal(20.9f, m.player.transform.position.x, 2);
        Touch(m.player, "EndZone", true);
        var end = m.player.transform.position;
        Run(0.5f);
        Assert.Equal(end, m.player.transform.position);
        Assert.Contains("SubtitleProcessFinished_7", Events(step));
    }

    [Fact]
    public void PlayerDiesOnceUntilRespawnAndTheLastSectionResetsTheBrick()
    {
        var m = School(out _);
        var pc = m.player.GetComponent<PlayerController>();
        Host.RunFrames(1);
        int deaths = 0;
        pc.playerDead += () => deaths++;
        var brick = m.unknownBrick.GetComponent<SpriteRenderer>();
        At(m.player, 44);
        // At x 44 a collision with the brick counts one knock and shows it. Dying there respawns
        // at (40, 2), zeroes the knocks and hides the brick again.
        Touch(m.player, m.unknownBrick, false);
        Assert.Equal(1, pc.knockCount);
        Assert.True(brick.enabled);
        Touch(m.player, "DeadZone", true);
        Assert.Equal(new Vector3(40, 2, 0), m.player.transform.position);
        Assert.Equal(0, pc.knockCount);
        Assert.False(brick.enabled);

        // A second death within 1.7s of respawning is ignored: the count stays 1 and the player
        // stays where it was placed. After 1.7s deaths count again.
        At(m.player, 44);
        Touch(m.player, "DeadZone", true);
        Assert.Equal(1, deaths);
        Assert.Equal(new Vector3(44, 0, 0), m.player.transform.position);
        Run(1.7f);
        Touch(m.player, "DeadZone", true);
        Assert.Equal(2, deaths);
        Assert.Equal(new Vector3(40, 2, 0), m.player.transform.position);
    }

    [Fact]
    public void PartThreeMovesOnlyForJumpsNearThreeAndBackOnTheNext()
    {
        var m = School(out _);
        // Jumps from 18.9 and 23.1 leave part3 at 30, and a jump from 19.5 moves it to 34. The
        // following jump from 22.5 moves it back to 30; each jump lands on Ground before the next.
        foreach (var (x, part3) in new[] { (18.9f, 30f), (19.5f, 34f), (22.5f, 30f), (23.1f, 30f) })
        {
            At(m.player, x);
            Press(KeyCode.UpArrow);
            Run(0.6f);
            Assert.Equal(part3, m.part3.transform.position.x, 4);
            Touch(m.player, "Ground", false);
        }
    }

    [Fact]
    public void J12_TypingShowsTheCommentACharPerChangeThenSisyphus()
    {
        var root = Root();
        Gui(root, Clip("ChopinOp9No2", 60));
        var m = Chapter<Chapter1_4Manager>(root, MakeStep("Zhihu", root, new string[0]));
        m.repostBtn = At(UI("Repost", root), -100);
        m.commentBtn = At(UI("Comment", root), 100);
        m.box2 = Add<InputField>("Box2", root);
        m.box2.onValueChanged.AddListener(m.OnTextInputValueChanged2);
        m.zhihuFSM = Fsm(UI("ZhihuPanel", root));
        m.originalWeiboText = Add<Text>("Weibo", root);
        root.SetActive(true);

        // The first frame fills the original post and starts the music.
        Host.RunFrames(1);
        Assert.Equal("@Morning Bird\n\rAnother day, another early start. Who else is up?", m.originalWeiboText.text);
        Assert.True(AudioManager.instance.musicSource.isPlaying);
        // Clicking comment swaps the two buttons' x positions within 0.6s.
        m.TimelineCommentClicked();
        Run(0.6f);
        Assert.Equal(-100f, m.commentBtn.transform.localPosition.x, 4);
        Assert.Equal(100f, m.repostBtn.transform.localPosition.x, 4);

        const string full = "Up since six. Still not awake.";
        // Whatever is typed, each change shows the next character of the fixed comment. The first
        // change sends INPUT_BEGIN and the change that completes it sends TEXT_INPUT_OK.
        for (int i = 1; i <= full.Length; i++)
        {
            m.box2.text += "x";
            Assert.Equal(full.Substring(0, i), m.box2.text);
            Assert.Equal(i == full.Length ? 2 : 1, Events(m.zhihuFSM).Count);
        }
        // A change past the end keeps the full text and sends TEXT_INPUT_OK again.
        m.box2.text += "x";
        Assert.Equal(full, m.box2.text);
        Assert.Equal(new[] { "INPUT_BEGIN", "TEXT_INPUT_OK", "TEXT_INPUT_OK" }, Events(m.zhihuFSM));
        // LoadScene only records the request, so the scene name changes after a frame is run.
        m.LoadNext();
        Host.RunFrames(1);
        Assert.Equal("Chapter_sisyphus", SceneName());
    }

    // Rock at (20, 10) on the figure, top at 50 * 2: the 7th step (y 105) reaches it.
    static ChapterSisyphusManager Hill(int chapter)
    {
        // chapterIndex is static and read by the manager; it is set before activation, and Dispose
        // resets it.
        ChapterSisyphusManager.chapterIndex = chapter;
        var root = Root();
        Gui(root, Clip("Wind", 60));
        var m = Chapter<ChapterSisyphusManager>(root);
        m.sisyphusSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        m.sisyphus = UI("Sisyphus", root, typeof(Image));
        m.rock = At(UI("Rock", m.sisyphus), 20, 10);
        m.hillLine = UI("HillLine", root);
        m.hillLine.GetRectTransform().sizeDelta = new Vector2(800, 400);
        m.fallSisyphus = UI("Fall", root);
        m.prompt = UI("Prompt", root);
        m.chapter3Step = Fsm(UI("Chapter3Step", root)).gameObject;
        m.chapter4Step = Fsm(UI("Chapter4Step", root)).gameObject;
        m.fallParent = UI("FallParent", root);
        m.canvasGUIHeight = UI("GUIHeight", root);
        m.canvasGUIHeight.GetRectTransform().sizeDelta = new Vector2(1000, 50);
        m.canvasGUIHeight.transform.localScale = new Vector3(2, 2, 1);
        root.SetActive(true);
        Host.RunFrames(1);
        return m;
    }

    static void Climb(int steps)
    {
        // Starts with right and alternates, since only a key differing from the last one moves
        // Sisyphus a step.
        for (int i = 0; i < steps; i++) Press(i % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
    }

    /// <summary>
    /// Reads slot 0's saved progress; -1 means nothing was saved.
    /// </summary>
    static int SavedProgress() { return PlayerPrefs.GetInt(PrefDef.PREF_S_SAVE_PROGRESS_PREFIX + 0, -1); }

    [Fact]
    public void J13_AlternateKeysPushTheRockToTheTopSaveAndEndTheDemo()
    {
        var m = Hill(2);
        var wind = AudioManager.instance.musicSource2;
        // In chapter 2 the prompt stays hidden, while chapter 1 shows it.
        Assert.False(m.prompt.activeSelf);
        Assert.True(wind.isPlaying);
        Climb(6);
        // Each step adds (30, 15), so six steps give (180, 90). The seventh gives y 105, which
        // passes the top at 100.
        Assert.Equal(new Vector3(180, 90, 0), m.sisyphus.transform.localPosition);
        Press(KeyCode.RightArrow);
        // Reaching the top saves progress 10 and switches to the falling figure. The rock is at
        // (-1800, -900) after 3.05s and the hill line is hidden by 6.15s.
        Assert.Equal(10, SavedProgress());
        Assert.False(m.sisyphus.activeSelf);
        Assert.True(m.fallSisyphus.activeSelf);
        Run(3.05f);
        Assert.Equal(new Vector3(-1800, -900, 0), m.rock.transform.localPosition);
        Run(3.1f);
        Assert.False(m.hillLine.activeSelf);
        // The wind stops by 7.15s. The demo end scene loads between 13.85s and 14.05s.
        Run(1);
        Assert.False(wind.isPlaying);
        Run(6.7f);
        Assert.NotEqual("EndOfDemo", SceneName());
        Run(0.2f);
        Assert.Equal("EndOfDemo", SceneName());
    }

    [Fact]
    public void SisyphusStepsOnlyOnAlternationAndSlidesBackToTheStartNotBelow()
    {
        var m = Hill(1);
        var pos = m.sisyphus.transform;
        Assert.True(m.prompt.activeSelf);
        Press(KeyCode.RightArrow);
        Assert.Equal(new Vector3(30, 15, 0), pos.localPosition);
        // Repeating the same key does not step.
        Press(KeyCode.RightArrow);
        Assert.Equal(new Vector3(30, 15, 0), pos.localPosition);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        Assert.Equal(new Vector3(60, 30, 0), pos.localPosition);
        // Left idle, Sisyphus slides back one step per 0.5s, stops at the origin rather than below
        // it, and shows the first sprite again.
        Run(0.5f);
        Assert.Equal(new Vector3(30, 15, 0), pos.localPosition);
        Run(2);
        Assert.Equal(Vector3.zero, pos.localPosition);
        Assert.Same(m.sisyphusSprites[0], m.sisyphus.GetComponent<Image>().sprite);
        // In chapter 1 the prompt hides within 2.6s of a step.
        Press(KeyCode.RightArrow);
        Run(2.6f);
        Assert.False(m.prompt.activeSelf);
    }

    [Theory]
    [InlineData(1, 5, "Chapter2_1")]
    [InlineData(3, 14, "Chapter4_1")]
    public void SisyphusTopSavesTheNextChapterAndChapter3AlsoWaitsForTheReading(int chapter, int progress, string next)
    {
        var m = Hill(chapter);
        Climb(7);
        Assert.Equal(progress, SavedProgress());
        // Chapter 3 sends BEGIN at the top and keeps the initial scene until ReadAllReadFinished
        // is called. The next scene then loads on the following frame.
        Assert.Equal(chapter == 3 ? new[] { "BEGIN" } : new string[0], Events(m.chapter3Step));
        Run(9.1f);
        if (chapter == 3)
        {
            Assert.Equal("", SceneName());
            m.ReadAllReadFinished();
            Host.RunFrames(1);
        }
        Assert.Equal(next, SceneName());
    }
}
