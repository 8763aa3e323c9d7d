/*
 * Builds small chapter-two scenes in code, then plays them by advancing time and sending input,
 * and checks positions, FSM events, texts and clips. Each test or builder puts its objects under
 * an inactive root and wires the fields the chapter scripts read. It activates the root only after
 * everything is wired. Run then steps frames at 60 per second, while DragX, Drag, Click and Press
 * deliver pointer and key events. The metro, bus, desktop, code-typing, producer and choice scenes
 * each get a success path, and most also get a test that covers refusals, thresholds or clamps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ChapterTwoTests : GameTest
{
    /// <summary>
    /// Sets the local position and returns the same object, so one expression can both build and
    /// place it, as in At(UI(...), x, y).
    /// </summary>
    static GameObject At(GameObject go, float x, float y) { go.transform.localPosition = new Vector3(x, y, 0); return go; }
    static Vector3 P(Component c) { return c.transform.localPosition; }
    static Vector3 P(GameObject g) { return g.transform.localPosition; }
    /// <summary>
    /// Counts how often the event arrived across every FSM on the object. This lets a test demand
    /// exactly one occurrence rather than just presence.
    /// </summary>
    static int Count(Component c, string e) { return Events(c).Count(x => x == e); }
    /// <summary>
    /// Makes a horizontal drag that starts at the origin, with each value sent as its own drag
    /// event. DragX(c, 60, 60) therefore moves the pointer 120 units in two steps.
    /// </summary>
    static void DragX(Component c, params float[] dxs) { Drag(c.gameObject, Vector2.zero, dxs.Select(dx => new Vector2(dx, 0)).ToArray()); }
    /// <summary>
    /// Returns the effects source of the current AudioManager instance. The GameTest constructor
    /// clears the instance before each test, so this reads the manager built in the current scene.
    /// </summary>
    static AudioSource Efx() { return AudioManager.instance.efxSource.source; }

    /// <summary>
    /// Builds the metro scene. The step has three subtitle IDs with clips of 5, 4 and 2 seconds.
    /// The player sits under upMost, and the walking passengers sit under passengers, offset to y
    /// -37.
    /// </summary>
    static Chapter2_2Manager Metro(GameObject root)
    {
        Gui(root, Clip("Hit", 1), Clip("Boos", 1));
        var step = MakeStep("Step", root, new[] { "HOME_CONTINUE", "HOME_NEW_GAME", "HOME_SAVES_EMPTY" }, Clip("a", 5), Clip("b", 4), Clip("c", 2));
        Fsm(step.gameObject, "FsmSubtitle");
        var m = Chapter<Chapter2_2Manager>(root, step);
        m.step = step;
        m.upMost = UI("UpMost", root);
        m.relaUpMost = UI("RelaUpMost", root);
        m.passengers = UI("Passengers", root);
        m.outPassengers = At(UI("OutPassengers", m.passengers), 0, -37);
        // The single child of OutPassengers carries its own FSM, so its walk events can be read
        // after a restart.
        Fsm(UI("P", m.outPassengers));
        m.player = UI("Player", m.upMost, typeof(Image));
        m.dragScript = m.player.AddComponent<Player2_2Drag>();
        m.shoeMark = UI("ShoeMark", root, typeof(Image));
        m.restartBtn = Add<Button>("Restart", root);
        Fsm(m.promptFinger = UI("Finger", root));
        // The shoe mark, restart button and finger start hidden, so a test can see them appear on
        // a failure.
        foreach (var g in new[] { m.shoeMark, m.restartBtn.gameObject, m.promptFinger }) g.SetActive(false);
        m.downSprite = new Sprite();
        // The chained assignment makes originalSprite the very instance on the player's Image.
        // Assert.Same can then prove the sprite is put back after a restart, rather than merely
        // replaced.
        m.originalSprite = m.player.GetComponent<Image>().sprite = new Sprite();
        m.metroInClip = Clip("MetroIn", 3);
        // The root is activated last, so every object wakes together with all fields already set.
        root.SetActive(true);
        return m;
    }

    [Fact]
    public void J14_MetroFallRestartThenDragInTimeWins()
    {
        var m = Metro(Root());
        // The reported train delay is 2 s. Run(1.9f) is 114 frames, still before the effect sound
        // starts. Twelve more frames pass the 2-second mark, and the sound is playing.
        Assert.Equal(2f, m.GetTrainInDelay());
        Run(1.9f);
        Assert.False(Efx().isPlaying);
        Run(0.2f);
        Assert.True(Efx().isPlaying);
        m.step.PlayNextSubtitleAudioClip();
        Run(9);

        // Letting the passengers out moves them under relaUpMost. With no drag in the next 3.5 s,
        // the player ends rotated 90 degrees, the shoe mark and restart button appear, and the
        // subtitle reads Empty.
        m.LetPassengersOut();
        Assert.Same(m.relaUpMost.transform, m.outPassengers.transform.parent);
        Run(3.5f);
        Assert.Equal(90f, m.player.transform.localEulerAngles.z, 3);
        Assert.True(m.shoeMark.activeSelf && m.restartBtn.gameObject.activeSelf);
        Assert.Equal("Empty", m.step.GetSubtitle().GetComponent<Text>().text);

        // PassengersBack undoes the failure within 2.5 s. It puts the passengers back under
        // passengers at y -37 and the player under upMost with the original sprite. It also hides
        // the shoe mark, sends RESTART_CLOSE_DOOR and walks the child passenger.
        m.PassengersBack();
        Run(2.5f);
        Assert.Same(m.passengers.transform, m.outPassengers.transform.parent);
        Assert.Equal(-37f, P(m.outPassengers).y, 3);
        Assert.Same(m.upMost.transform, m.player.transform.parent);
        Assert.Same(m.originalSprite, m.player.GetComponent<Image>().sprite);
        Assert.False(m.shoeMark.activeSelf);
        Assert.Contains("RESTART_CLOSE_DOOR", Events(m.step));
        Assert.Equal(new[] { "BEGIN_WALK", "STOP" }, Events(m.outPassengers.transform.GetChild(0)));

        // On the second try, a 120-unit drag made at once wins within 0.5 s. The player moves
        // under relaUpMost.
        m.LetPassengersOut();
        DragX(m.dragScript, 60, 60);
        Run(0.5f);
        Assert.Equal(1, Count(m.step, "PLAYER_WIN"));
        Assert.Same(m.relaUpMost.transform, m.player.transform.parent);
    }

    [Fact]
    public void Chapter2_2_ShortOrLateDragFailsPromptFromThirdFailTrainDelayClamped()
    {
        var m = Metro(Root());
        // Waits 5.5 s, well past the 2-second train delay, before the failures start.
        Run(5.5f);
        for (int fail = 1; fail <= 3; fail++)
        {
            m.LetPassengersOut();
            // Fail 1 drags only 99 units at once, fail 2 drags 200 units only after 0.5 s, and
            // fail 3 never drags. Since J14's 120 units made at once wins, these cases bracket
            // success by distance and by timing.
            if (fail == 1) DragX(m.dragScript, 99);
            Run(0.5f);
            if (fail == 2) DragX(m.dragScript, 200);
            Run(3);
            Assert.True(m.shoeMark.activeSelf);
            Assert.Equal(1, m.step.getCurrentSubtitleIndex());
            m.PassengersBack();
            Run(2.5f);
            // The prompt finger is expected to show only after the third failure, and it then
            // receives MOVE_RIGHT.
            m.CheckIfNeedShowPrompt();
            Assert.Equal(fail == 3, m.promptFinger.activeSelf);
        }
        Assert.DoesNotContain("PLAYER_WIN", Events(m.step));
        Assert.Equal(new[] { "MOVE_RIGHT" }, Events(m.promptFinger));
        // With trainInDt raised to 12, the reported delay is 0.
        m.trainInDt = 12;
        Assert.Equal(0f, m.GetTrainInDelay());
    }

    [Fact]
    public void J15_BusScrollsBuildingsStopsAndGivesWrongSeatFeedback()
    {
        var root = Root();
        Gui(root);
        var m = Chapter<Chapter2_3Manager>(root);
        var b0 = Add<RectTransform>("B0", root);
        var b1 = Add<RectTransform>("B1", root);
        b0.sizeDelta = new Vector2(400, 300);
        m.outsideBuildings = new[] { b0.gameObject, b1.gameObject };
        (m.canvasGuiHeight = UI("CanvasGuiHeight", root)).GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        // trackHit holds a half-second clip, so it can stop soon after the bus comes to rest.
        m.trackHit = Make("Track", root).AddComponent<AudioSource>();
        m.trackHit.clip = Clip("TrackHit", 0.5f);
        Fsm(m.step = UI("Step", root));
        m.sitCircles = UI("SitCircles", root, typeof(CanvasGroup));
        // The player starts at (0, -400), the rightmost passenger at (300, -200) and the finger at
        // (172, -300). Later assertions compare against these starting points.
        Fsm(m.player = At(UI("Player", root), 0, -400));
        m.mostRightPassenger = At(UI("Right", root), 300, -200);
        Fsm(m.promptFinger = At(UI("Finger", root), 172, -300));
        m.strangeClip1 = Clip("Strange1", 1);
        root.SetActive(true);
        // Run(3.05f) is 183 frames. By then b0 is expected at x 10 minus 2420, with the track
        // sound playing.
        Run(3.05f);
        Assert.Equal(10 - 2420f, P(b0).x, 3);
        Assert.True(m.trackHit.isPlaying);
        Run(1.2f);
        Assert.True(P(b1).x < 10);
        Run(2);
        Assert.True(m.trackHit.isPlaying);

        // After the scroll is told to stop, 5.5 s bring b0 to rest at x -100 and send
        // TRAIN_STOPPED. The track sound ends only within the following 0.5 s.
        m.StopOutsideBuildingScroll();
        Run(5.5f);
        Assert.Equal(-100f, P(b0).x, 3);
        Assert.Equal(new[] { "TRAIN_STOPPED" }, Events(m.step));
        Run(0.5f);
        Assert.False(m.trackHit.isPlaying);

        // Four PassengerOut(true) calls followed by two with false produce exactly two walked-out
        // events, numbered 1 and 2.
        for (int i = 0; i < 4; i++) m.PassengerOut(true);
        m.PassengerOut(false);
        m.PassengerOut(false);
        Assert.Equal(new[] { "TRAIN_STOPPED", "PASSENGERS_WALKED_OUT_1", "PASSENGERS_WALKED_OUT_2" }, Events(m.step));

        // A wrong-seat press hides the sit circles and the finger at once. After 2.2 s the player
        // stands at (172, -262), and the rightmost passenger has moved 57 units left, from 300 to
        // 243.
        m.SitCircleErrorPress(true);
        Assert.False(m.sitCircles.activeSelf || m.promptFinger.activeSelf);
        Run(2.2f);
        Assert.Equal(new Vector3(172, -262, 0), P(m.player));
        Assert.Equal(243f, P(m.mostRightPassenger).x, 3);
        // After 4.6 s more, the strange clip is the effect and the player has walked, stopped and
        // started sweating back at (0, -400). The circles and finger reappear, with the finger's x
        // mirrored from 172 to -172.
        Run(4.6f);
        Assert.Same(m.strangeClip1, Efx().clip);
        Assert.Equal(new[] { "BEGIN_WALK", "STOP", "BEGIN_SWEAT" }, Events(m.player));
        Assert.Equal(new Vector3(0, -400, 0), P(m.player));
        Assert.True(m.sitCircles.activeSelf && m.promptFinger.activeSelf);
        Assert.Equal(-172f, P(m.promptFinger).x);
        Assert.Equal(new[] { "BEGIN_PROMPT" }, Events(m.promptFinger));
    }

    // Desktop step: Recycle at (100, 0), VS (300, 0), VIM (300, -150), Notepad (-300, 0),
    // disc 1 at (400, 200), disc 2 at (400, -200) with its drive at (100, -250).
    static Step Desktop(out IconScript[] icons, out Disc1DragScript disc1, out Disc2DragScript disc2)
    {
        var root = Root();
        Gui(root, Clip("RecyclePutIn", 1), Clip("Error", 1));
        var step = MakeStep("Desktop", root, new string[0]);
        Fsm(step.gameObject);
        Chapter<Chapter2_4Manager>(root, step);
        var d = step.gameObject;
        float[] xs = { 100, 300, 300, -300 }, ys = { 0, 0, -150, 0 };
        icons = new[] { "Recycle", "VS", "VIM", "Notepad" }.Select((n, i) => At(UI(n, d, typeof(Button)), xs[i], ys[i]).AddComponent<IconScript>()).ToArray();
        // Adding the index to RECYCLE gives the four icons four consecutive enum values, in the
        // same order as the names above.
        for (int i = 0; i < 4; i++) icons[i].iconType = IconScript.IconType.RECYCLE + i;
        disc1 = At(UI("Disc1", d), 400, 200).AddComponent<Disc1DragScript>();
        disc1.recycle = icons[0].gameObject;
        disc2 = At(UI("Disc2", d), 400, -200).AddComponent<Disc2DragScript>();
        disc2.discAnchor = At(UI("Drive", d), 100, -250);
        disc1.discPutClip = disc2.discPutClip = Clip("DiscPut", 1);
        disc1.canDrag = disc2.canDrag = true;
        root.SetActive(true);
        // Runs 6 frames so the scene has started before the test acts.
        Run(0.1f);
        return step;
    }

    [Fact]
    public void J16_DesktopIconsToRecycleOpenAndDiscsDropped()
    {
        var step = Desktop(out var icons, out var disc1, out var disc2);
        // VS starts at (300, 0), and two -100 steps put it on Recycle at (100, 0). It disappears
        // and the RecyclePutIn clip plays.
        DragX(icons[1], -100, -100);
        Assert.False(icons[1].gameObject.activeSelf);
        Assert.Equal("RecyclePutIn", Efx().clip.name);
        // VIM starts at (300, -150), and (-200, 150) also lands it on (100, 0).
        Drag(icons[2].gameObject, Vector2.zero, new Vector2(-200, 150));
        Assert.False(icons[2].gameObject.activeSelf);
        // Two clicks on Notepad 0.3 s apart count as an open.
        Click(icons[3].gameObject);
        Run(0.3f);
        Click(icons[3].gameObject);
        // Disc 1 at x 400 dragged -350 would reach 50, but it is expected to stop at 100.
        DragX(disc1, -350);
        Assert.Equal(new Vector3(100, 200, 0), P(disc1));
        // Disc 2 dragged -300 from x 400 ends at 100 and snaps to the drive at (100, -250).
        DragX(disc2, -100, -200);
        Assert.Equal(new Vector3(100, -250, 0), P(disc2));
        Assert.Same(disc2.discPutClip, Efx().clip);
        // ALL_MOVED_TO_RECYCLE follows the second icon's event, after which the Notepad open and
        // both disc results arrive.
        Assert.Equal(new[] { "VS_MOVED_TO_RECYCLE", "VIM_MOVED_TO_RECYCLE", "ALL_MOVED_TO_RECYCLE", "NOTEPAD_OPEN", "MOVED_TO_RECYCLE", "DISC_2_PUT_IN" }, Events(step));
    }

    [Fact]
    public void Chapter2_4_OtherIconRefusedDoubleClickTimingDiscClampsAndThresholds()
    {
        var step = Desktop(out var icons, out var disc1, out var disc2);
        var notepad = icons[3].gameObject;
        // Dragging Notepad +400 from -300 lands on Recycle at 100, but it is refused. The Error
        // clip plays, and the icon returns to (-300, 0) and stays active.
        DragX(icons[3], 200, 200);
        Assert.Equal("Error", Efx().clip.name);
        Assert.Equal(new Vector3(-300, 0, 0), P(notepad));
        Assert.True(notepad.activeSelf);
        // A 0.55 s gap between clicks gives no event. The two immediate clicks that follow yield a
        // single NOTEPAD_OPEN.
        Click(notepad);
        Run(0.55f);
        Click(notepad);
        Assert.Empty(Events(step));
        Run(0.45f);
        Click(notepad);
        Click(notepad);
        // In mobile mode, one click on Recycle is enough for RECYCLE_OPEN. The GameTest
        // constructor sets the flag back to false for the next test.
        Application.isMobilePlatform = true;
        Click(icons[0].gameObject);
        Assert.Equal(new[] { "NOTEPAD_OPEN", "RECYCLE_OPEN" }, Events(step));

        // Raw drag events are used here so the position and scale can be checked after every step.
        // +100 from 400 holds at 430 with scale 1; -230 gives 200 and 0.55; -500 stops at 100 and
        // 0.1; +10 gives 110 and 0.145. Between 100 and 200, scale rises 0.0045 per unit.
        var d = new PointerEventData(null);
        ExecuteEvents.Execute(disc1.gameObject, d, ExecuteEvents.beginDragHandler);
        foreach (var (dx, x, scale) in new[] { (100f, 430f, 1f), (-230f, 200f, 0.55f), (-500f, 100f, 0.1f), (10f, 110f, 0.145f) })
        {
            d.delta = new Vector2(dx, 0);
            ExecuteEvents.Execute(disc1.gameObject, d, ExecuteEvents.dragHandler);
            Assert.Equal(x, P(disc1).x);
            Assert.Equal(scale, disc1.transform.localScale.x, 4);
        }
        // Ending the drag at x 110 sends the disc back to (400, 200) at full scale and plays the
        // disc-put clip.
        ExecuteEvents.Execute(disc1.gameObject, d, ExecuteEvents.endDragHandler);
        Assert.Equal(new Vector3(400, 200, 0), P(disc1));
        Assert.Equal(1f, disc1.transform.localScale.x);
        Assert.Same(disc1.discPutClip, Efx().clip);
        // Ending at 109 keeps the disc there, and the following +100 drag leaves it at 109. The
        // return threshold therefore lies between 109 and 110.
        DragX(disc1, -291);
        DragX(disc1, 100);
        Assert.Equal(109f, P(disc1).x);

        // Disc 2 ending at 111 goes back to (400, -200), while ending at 110 snaps it to the
        // drive. After that, a +100 drag no longer moves it.
        DragX(disc2, -289);
        Assert.Equal(new Vector3(400, -200, 0), P(disc2));
        DragX(disc2, -290);
        DragX(disc2, 100);
        Assert.Equal(new Vector3(100, -250, 0), P(disc2));
        // Skip(2) passes over the NOTEPAD_OPEN and RECYCLE_OPEN events from the clicks above.
        Assert.Equal(new[] { "MOVED_TO_RECYCLE", "DISC_2_PUT_IN" }, Events(step).Skip(2));
    }

    /// <summary>
    /// Subtracting '0' turns each digit character into the key number the code view expects.
    /// </summary>
    static void Type(CodeContentScript code, string digits) { foreach (char c in digits) code.PlayerKeyPressed(c - '0'); }
    static string Line(CodeContentScript code, int i) { return code.transform.GetChild(i).GetComponent<Text>().text; }

    [Fact]
    public void J17_CodeTypedWithKeysAndTheTwoLineAsksForChoice()
    {
        var root = Root();
        Gui(root);
        var step = MakeStep("Code", root, new string[0]);
        Fsm(step.gameObject, "3_ShowChoiceDialog");
        Chapter<Chapter2_4Manager>(root, step);
        var view = UI("ScrollView", root);
        var code = UI("Content", view).AddComponent<CodeContentScript>();
        code.step = step.gameObject;
        code.scrollView = view;
        code.selectedBar = Add<RectTransform>("SelectedBar", root);
        code.btn0 = UI("Btn0", root, typeof(Animator)).AddComponent<Button>();
        code.btn1 = UI("Btn1", root, typeof(Animator)).AddComponent<Button>();
        code.btnPrompt = UI("Prompt", root);
        // The line prefab is built under an inactive holder, so it stays out of the scene. It uses
        // a 20-point font with anchors and pivot at the top-left corner.
        var line = Add<Text>("Line", Holder(root));
        line.fontSize = 20;
        line.rectTransform.anchorMin = line.rectTransform.anchorMax = line.rectTransform.pivot = new Vector2(0, 1);
        code.codeLinePrefab = line.gameObject;
        root.SetActive(true);
        Run(0.1f);

        // The first 1 turns "// work.c  v1" green and fires btn1's Pressed then Normal triggers.
        // Pressing 1 again where 0 is due clears the green. Then 1 and 0 complete the line.
        Press(KeyCode.Alpha1);
        Assert.Equal("<color=green>// work.c  v1</color>.0", Line(code, 0));
        Assert.Equal(new[] { "Pressed", "Normal" }, code.btn1.GetComponent<Animator>().triggers);
        Press(KeyCode.Alpha1);
        Assert.Equal("// work.c  v1.0", Line(code, 0));
        Press(KeyCode.Alpha1);
        Press(KeyCode.Alpha0);
        Assert.Equal("<color=green>// work.c  v1.0</color>", Line(code, 0));

        // the listing's digits before its '2'
        string before = new string(Resources.Load("Txt/2_4_Code").ToString().Where(char.IsDigit).TakeWhile(c => c != '2').ToArray());
        Type(code, before.Substring(2, 2));
        Assert.Equal("int week[] = {", Line(code, 2));
        Type(code, before.Substring(4) + "10");
        Assert.Equal("<color=green>int week[] = {</color>", Line(code, 2));
        Assert.Equal(0, Count(step, "NEED_CHOICE"));
        Type(code, "11");
        Assert.Equal(1, Count(step, "NEED_CHOICE"));
        Assert.Equal("    2111, 1011, 0110,", Line(code, 6));
        var fsm = step.GetComponent<PlayMakerFSM>().Fsm;
        // The full selected-bar size of 170 by 32 is handed to the FSM. The bar itself stays at
        // zero width and full height.
        Assert.Equal(new Vector2(170, 32), fsm.GetFsmVector2("selectedBarFullSize").Value);
        Assert.Equal(170f, fsm.GetFsmFloat("impossibleLineContentWidth").Value);
        Assert.Equal(new Vector2(0, 32), code.selectedBar.sizeDelta);
    }

    [Fact]
    public void J18_ProducerCountsRequestsAndOutputsNineBitFiles()
    {
        var root = Root();
        var manager = Chapter<Chapter2_6Manager>(root);
        var producer = UI("Producer", root).AddComponent<ProducerScript>();
        var fsm = Fsm(producer.gameObject).Fsm;
        producer.chapterManager = manager;
        producer.SrsText = Add<Text>("Srs", root);
        (producer.outputFiles = UI("OutputFiles", root)).transform.localScale = new Vector3(0.5f, 0.5f, 1);
        producer.outputFilePrefab = UI("OutputFile", Holder(root), typeof(OutputFileScript), typeof(PlayMakerFSM));
        Add<Text>("Bits", UI("Mask", producer.outputFilePrefab));
        root.SetActive(true);
        Run(0.1f);

        // Each refresh raises the request number by one, from 1102 to 1103.
        producer.RefreshSrsText();
        Assert.Equal("Request No. 1102", producer.SrsText.text);
        producer.RefreshSrsText();
        Assert.Equal("Request No. 1103", producer.SrsText.text);

        // The new file goes under outputFiles, but its own scale is set back to one even though
        // the parent is at half scale. It sits at (-3, 23), and its mask starts at zero width and
        // 100 high.
        producer.InstantiateOutputFile();
        var file = manager.currentOutputFile;
        Assert.Same(producer.outputFiles.transform, file.transform.parent);
        Assert.Equal(Vector3.one, file.transform.localScale);
        Assert.Equal(new Vector2(-3, 23), file.GetComponent<RectTransform>().anchoredPosition);
        var mask = file.transform.GetChild(0).gameObject;
        Assert.Equal(new Vector2(0, 100), mask.GetComponent<RectTransform>().sizeDelta);
        string bits = mask.GetComponentInChildren<Text>().text;
        // The bits must be exactly nine characters, each 0 or 1, and the file stores the same
        // string as its full text.
        Assert.Matches("^[01]{9}$", bits);
        Assert.Equal(bits, file.GetComponent<OutputFileScript>().fullText);
        // The producer's FSM and the file's FSM each receive a reference to the other object.
        Assert.Same(file, fsm.GetFsmGameObject("outputFile").Value);
        Assert.Same(producer.gameObject, file.GetComponent<PlayMakerFSM>().Fsm.GetFsmGameObject("producer").Value);
    }

    [Fact]
    public void J19_AllThreeChoicesFinishWithAnErrorMarkPerClick()
    {
        var root = Root();
        // Only an AudioManager with an Error clip is built here; this scene has no GUI.
        Make("AudioManager", root).AddComponent<AudioManager>().clips = new[] { Clip("Error", 1) };
        var choice = UI("Choice", root).AddComponent<ChoiceScript>();
        Fsm(choice.gameObject);
        choice.form = UI("Form", root);
        choice.question = Add<Text>("Question", root);
        choice.errorMarkPrefab = UI("ErrorMark", Holder(root), typeof(Image));
        root.SetActive(true);
        Run(0.1f);

        // Three clicks, A, A and B, do not finish the form. The error sound plays and no FSM event
        // is sent.
        foreach (var c in new[] { CHOICE_TYPE.A, CHOICE_TYPE.A, CHOICE_TYPE.B })
            choice.ChoiceClicked(c);
        Assert.True(Efx().isPlaying);
        Assert.Empty(Events(choice));
        Assert.Equal("Which would you pick:  <i><size=90>a quiet life </size></i>?", choice.question.text);
        // The fourth click, C, sends ALL_CHOOSED. One error mark per click gives four children,
        // and the last mark's x falls between 11 and 225.
        choice.ChoiceClicked(CHOICE_TYPE.C);
        Assert.Equal(new[] { "ALL_CHOOSED" }, Events(choice));
        Assert.Equal(4, choice.form.transform.childCount);
        Assert.InRange(choice.form.transform.GetChild(3).localPosition.x, 11, 225);
    }
}
