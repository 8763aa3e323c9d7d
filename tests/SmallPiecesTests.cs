/*
 * Drives a set of small game scripts through scenes built by hand in each test: stone jumping, a
 * dog visiting poles, sheep counting, tracing outlines, a shooting scene, a hold-to-fill bar,
 * drag-and-drop pieces, click and hover, a hidden object, and timings taken from clips. Builders
 * from GameTest make the objects. Each test sets the script's public fields to new UI objects,
 * activates the root and steps simulated time with Run. Input comes through Click, Drag or raw
 * pointer events in a fixed order. Checks read positions, active flags, sprites and the event
 * names recorded on FSM objects, so every Run duration is part of the expected behaviour.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SmallPiecesTests : GameTest
{
    /// <summary>
    /// Places the new UI object by anchored position, so x and y are relative to the parent's
    /// anchor. The optional components are passed straight to the base UI builder.
    /// </summary>
    static GameObject B(string name, GameObject parent, float x = 0, float y = 0, params Type[] comps)
    {
        var go = UI(name, parent, comps);
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        return go;
    }
    static GameObject Img(GameObject parent, float x = 0) => B("Image", parent, x, 0, typeof(Image));
    static GameObject Txt(GameObject parent) => B("Text", parent, 0, 0, typeof(Text));
    /// <summary>
    /// Returns the same object so it can be sized inside a field assignment.
    /// </summary>
    static GameObject Size(GameObject go, float w, float h) { go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h); return go; }
    /// <summary>
    /// Objects passed through here start hidden, so later activeSelf checks show that the script
    /// under test turned them on.
    /// </summary>
    static GameObject Off(GameObject go) { go.SetActive(false); return go; }
    /// <summary>
    /// Gives the object an FSM. The tests read event names back from these objects with Events.
    /// </summary>
    static GameObject F(GameObject go) { Fsm(go); return go; }
    static Vector3 Pos(GameObject go) => go.transform.localPosition;
    /// <summary>
    /// Counts how many times one event name appears in the recorded list.
    /// </summary>
    static int Count(Component c, string e) => Events(c).Count(x => x == e);
    /// <summary>
    /// Calls a single handler on the object directly, with a PointerEventData that has no
    /// EventSystem, so no raycast decides which object is hit.
    /// </summary>
    static void Send<T>(GameObject go, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler => ExecuteEvents.Execute(go, new PointerEventData(null), f);
    /// <summary>
    /// Activating the root runs Awake and OnEnable. The extra 0.1 s lets Start and first-frame
    /// setup finish before any assertion.
    /// </summary>
    static void Start(GameObject root) { root.SetActive(true); Run(0.1f); }
    /// <summary>
    /// The listener is added before the root is activated, so the first click already reaches it.
    /// </summary>
    static GameObject Btn(GameObject parent, UnityAction onClick)
    {
        var go = B("Button", parent, 0, 0, typeof(Image), typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    /// <summary>
    /// Builds the chapter step that hosts each script under test. The step's FSM is on the returned
    /// object, and the step is registered with a ChapterBaseManager.
    /// </summary>
    static GameObject StepScene(GameObject root, params AudioClip[] clips)
    {
        Gui(root);
        // One HOME_CONTINUE entry is made per clip, so both arrays have the same length. With no
        // clips, both are empty.
        var step = MakeStep("Step", root, clips.Select(c => "HOME_CONTINUE").ToArray(), clips);
        Fsm(step.gameObject);
        Chapter<ChapterBaseManager>(root, step);
        return step.gameObject;
    }

    // Stones start at x -560, move 400/s (the last 160/s), touch the hit check at x -100.
    static StoneJumpScript StoneScene()
    {
        // Two 0.5 s clips give the step two entries. The stones are laid out by the script, and
        // the tests check them against the speeds in the comment above.
        var root = Root();
        var s = StepScene(root, Clip("a", 0.5f), Clip("b", 0.5f));
        var j = s.AddComponent<StoneJumpScript>();
        j.layerStone = Size(B("Layer", s), 1000, 200);
        j.stones = Enumerable.Range(0, 3).Select(i => Img(j.layerStone)).ToArray();
        // Each stone carries its position in the array as its RoadStone index.
        for (int i = 0; i < 3; i++) j.stones[i].AddComponent<RoadStone>().index = i;
        // Only the last stone gets a Button, so the taps that break a stone in the tests all land
        // on stones[2].
        j.stones[2].AddComponent<Button>().onClick.AddListener(j.Stone3Clicked);
        j.stele1 = B("Stele", j.layerStone);
        j.bike = F(B("Bike", s)); j.leftWheel = F(B("Wheel", s)); j.hitCheck = B("HitCheck", s);
        // The restart button starts hidden. The tests use its visibility as the sign that a crash
        // happened.
        j.jumpBtn = Btn(s, j.JumpClicked); j.restartBtn = Off(Btn(s, j.Restart));
        // Hammer and tear start hidden and have FSMs, so the breaking sequence can be seen through
        // activeSelf and the BEGIN_TEAR event.
        j.hammer = Off(F(B("Hammer", s))); j.stoneTear = Off(F(B("Tear", s)));
        // The first tap on the last stone is expected to swap its image to stoneSprites[1].
        j.stoneSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        Start(root);
        return j;
    }

    /// <summary>
    /// Stone 0 needs (−100 − −560) / 400 = 1.15 s to reach the hit check. The last stone, at 160/s,
    /// needs 460 / 160 = 2.875 s.
    /// </summary>
    [Fact]
    public void J34_StonesJumpedThenLastOneCrashesUntilBrokenByThreeTaps()
    {
        var j = StoneScene();
        var last = j.stones[2];
        j.BeginStonePart(); // as the step's graph does
        // A jump at 0.6 s puts the bike in the air before stone 0 arrives at 1.15 s.
        Run(0.6f); Click(j.jumpBtn);
        Run(2.9f); Click(j.jumpBtn);
        // No jump is timed for the last stone, so exactly one CRASHED is expected, together with
        // the shown restart button.
        Run(6.1f);
        Assert.True(Events(j.bike).SequenceEqual(new[] { "CRASHED" }) && j.restartBtn.activeSelf);
        Click(j.jumpBtn);
        // After another 1.6 s, the bike's z rotation must read 127.5 degrees to three decimals,
        // whatever the jump tap before it did.
        Run(1.6f);
        Assert.Equal(127.5f, j.bike.transform.localEulerAngles.z, 3);

        Click(j.restartBtn);
        // After restart, the last stone can be tapped. The first tap only changes its sprite.
        Click(last);
        Assert.Same(j.stoneSprites[1], last.GetComponent<Image>().sprite);
        // The second and third taps make three in total. That starts the tear once.
        Click(last); Click(last);
        Assert.Equal(new[] { "BEGIN_TEAR" }, Events(j.stoneTear));
        // JUMP_PROCESS_FINISH arrives within 3 s. The bike still has its single crash, so breaking
        // the stone adds no CRASHED.
        Run(3);
        Assert.Contains("JUMP_PROCESS_FINISH", Events(j));
        Assert.Single(Events(j.bike), "CRASHED");
    }

    [Fact]
    public void StoneJump_FallingOverStoneCrashesAndBlocksInputUntilRestart()
    {
        var j = StoneScene();
        j.BeginStonePart();
        // A jump at time zero lands well before stone 0 reaches the hit check at 1.15 s, so the
        // stone hits a grounded bike by 1.2 s.
        Click(j.jumpBtn);
        Run(1.2f);
        Assert.Equal(new[] { "CRASHED" }, Events(j.bike));
        // Tapping the last stone while crashed must not bring out the hammer. The bike stays at
        // (−800, −30).
        Click(j.stones[2]);
        Run(1.1f);
        Assert.False(j.hammer.activeSelf);
        Assert.Equal(new Vector3(-800, -30, 0), Pos(j.bike));
        // Restart resets the bike and stone 0 at once, with no Run in between.
        Click(j.restartBtn);
        Assert.True(Pos(j.bike) == Vector3.zero && Pos(j.stones[0]).x == -560);
        // A jump 0.6 s after restart clears stone 0 again, so the crash count is still one after
        // 1.6 s.
        Run(0.6f); Click(j.jumpBtn);
        Run(1);
        Assert.Single(Events(j.bike), "CRASHED");
        // Stone 1 starts while the bike is in the air; the crash on it restarts on the ground.
        Run(0.9f); Click(j.jumpBtn);
        Run(3);
        // The jump at 0.9 s does not save the bike from stone 1, so a second CRASHED is recorded.
        Assert.Equal(2, Events(j.bike).Count(e => e == "CRASHED"));
        Click(j.restartBtn);
        Assert.Equal(Vector3.zero, Pos(j.bike));
    }

    /// <summary>
    /// Pole i sits at x = 200i − 500 (−500 to 500) and y = 0 or 100 for even or odd i. Each pole's
    /// anchor is 50 below it, and its mark and light start hidden.
    /// </summary>
    static DogTravel DogScene(out GameObject[] poles)
    {
        var root = Root();
        var s = StepScene(root);
        var d = s.AddComponent<DogTravel>();
        // The pee mask is a child of the dog image. The hexagon lines are children of hexaRoot.
        d.dog = Img(s); d.dogPeeMask = B("PeeMask", d.dog); d.hexaRoot = B("Hexa", s);
        d.hexaLines = Enumerable.Range(0, 6).Select(i => B("Line", d.hexaRoot)).ToArray();
        // Each line gets an Image child.
        foreach (var l in d.hexaLines) Img(l);
        d.earth = Img(s).GetComponent<Image>();
        // The CanvasGroup lets the pole layer's buttons be blocked together.
        d.poleLayer = B("Poles", s, 0, 0, typeof(CanvasGroup));
        poles = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            var ps = B("Pole", d.poleLayer, 200 * i - 500, 100 * (i % 2)).AddComponent<PoleScript>();
            ps.index = i;
            ps.poleAnchor = B("Anchor", ps.gameObject, 0, -50);
            ps.peeMark = Off(B("Mark", ps.gameObject)); ps.elecLight = Off(B("Elec", ps.gameObject));
            (poles[i] = ps.gameObject).AddComponent<Button>().onClick.AddListener(ps.PoleClicked);
        }
        d.peeText = Txt(s).GetComponent<Text>(); d.restartBtn = Off(Btn(s, d.RestartBtnClicked));
        Start(root);
        return d;
    }

    /// <summary>
    /// Waits 2.5 s after each pole tap before the next input.
    /// </summary>
    static void Visit(GameObject pole) { Click(pole); Run(2.5f); }
    static GameObject Mark(GameObject pole) => pole.GetComponent<PoleScript>().peeMark;

    /// <summary>
    /// Visiting 0 then 4 is a wrong pair. It lights pole 4's electric light and shows restart.
    /// Until restart, pole visits leave no marks.
    /// </summary>
    [Fact]
    public void J35_WrongPoleLocksUntilRestartThenRightOrderDrawsTheHexagon()
    {
        var d = DogScene(out var poles);
        var start = d.dog.transform.position;
        Visit(poles[0]); Visit(poles[4]);
        var elec = poles[4].GetComponent<PoleScript>().elecLight;
        Assert.True(elec.activeSelf && d.restartBtn.activeSelf);
        Visit(poles[2]);
        Assert.False(Mark(poles[2]).activeSelf);
        Click(d.restartBtn);
        // Restart clears the lock, the light and earlier marks, and returns the dog to where it
        // began.
        Assert.False(d.restartBtn.activeSelf || elec.activeSelf || Mark(poles[0]).activeSelf);
        Assert.Equal(start, d.dog.transform.position);

        foreach (int i in new[] { 0, 2, 4, 3 }) Visit(poles[i]);
        // Visiting in the order 0, 2, 4, 3 shows three lines, one fewer than the poles visited.
        Assert.Equal(new[] { true, true, true, false }, d.hexaLines.Take(4).Select(l => l.activeSelf));
        Visit(poles[1]); Visit(poles[5]);
        Run(7);
        Assert.All(d.hexaLines, l => Assert.Equal(new Vector2(748, 94), l.GetComponent<RectTransform>().sizeDelta));
        Assert.Equal(Vector3.zero, Pos(d.dog));
        // Events whose names start with Subtitle are filtered out. What remains must come in
        // exactly this order.
        Assert.Equal(new[] { "FIRST_CLICK", "DRAW_FINISHED", "PEE_TEXT_FINISHED" }, Events(d).Where(e => !e.StartsWith("Subtitle")));
        // After the hexagon is finished, a pole visit no longer moves the dog from the origin.
        Visit(poles[0]);
        Assert.Equal(Vector3.zero, Pos(d.dog));
    }

    [Fact]
    public void J36_SheepPassThenAnswersRightWrongAndLastRoundGiveUp()
    {
        var root = Root();
        var sh = F(Size(B("Sheeps", root), 1000, 600)).AddComponent<Sheeps>();
        var go = sh.gameObject;
        sh.sheepMvDt = 2; sh.sheepLayer = B("SheepLayer", go);
        // All three anchor fields share one array of 11 anchors at x = 0, −50, … −500.
        sh.anchors1 = sh.anchors2 = sh.anchors3 = Enumerable.Range(0, 11).Select(i => B("Anchor", go, -50 * i)).ToArray();
        // The prefab sits under an inactive object, so the template itself never shows in the
        // scene.
        sh.sheepPrefab = Img(Off(Make("Prefabs", root)));
        sh.leftEdge = B("Left", go, -600); sh.rightEdge = B("Right", go, 600);
        sh.qAndA = B("QA", go, 0, 0, typeof(CanvasGroup));
        // Three fields point at one object. Only the answer labels and events are checked.
        sh.questionText = sh.errorMark = sh.rightMark = B("Marks", go);
        var btns = new GameObject[3];
        // k holds a copy of i for the lambda. btns[k] is read at click time, after the array is
        // filled.
        for (int i = 0; i < 3; i++) { int k = i; btns[i] = Btn(B("Group", sh.qAndA, 0, 0, typeof(CanvasGroup)), () => sh.ButtonClicked(btns[k])); }
        sh.answerText1 = Txt(btns[0]); sh.answerText2 = Txt(btns[1]); sh.answerText3 = Txt(btns[2]);
        var qa = sh.qAndA.GetComponent<CanvasGroup>();
        Start(root);
        string Label(GameObject b) => b.GetComponentInChildren<Text>().text;

        for (int round = 1; round <= 2; round++)
        {
            sh.ShowSheeps();
            // The right button is found right after ShowSheeps, while the spawned sheep are still
            // children of sheepLayer. By 3 s they are gone.
            var right = btns.Single(b => Label(b) == sh.sheepLayer.transform.childCount.ToString());
            Run(3);
            Assert.Equal(0, sh.sheepLayer.transform.childCount);
            Click(btns.First(b => b != right));
            // The answer group is set interactable again after each answer, because a CanvasGroup
            // that is not interactable blocks its buttons.
            qa.interactable = true;
            Click(right);
            qa.interactable = true;
            // Each round adds exactly one of each event. After round 2, every count is 2.
            Assert.Equal(new[] { round, round, round }, new[] { "SHEEP_PASSED", "WRONG_ANSWER", "RIGHT_ANSWER" }.Select(e => Count(sh, e)));
        }
        sh.ShowSheeps();
        // The third round's labels are fixed values, not the sheep count.
        Assert.Equal(new[] { "57", "46", "42" }, btns.Select(Label));
        Run(8);
        Click(btns[0]); Click(btns[0]); Click(btns[1]);
        Assert.Equal(0, Count(sh, "GIVE_UP"));
        Click(btns[2]);
        // WRONG_ANSWER stays at 2 from the earlier rounds, so the last round's taps add none.
        // GIVE_UP comes only with the fourth tap.
        Assert.Equal(new[] { 3, 2, 1 }, new[] { "SHEEP_PASSED", "WRONG_ANSWER", "GIVE_UP" }.Select(e => Count(sh, e)));
    }

    [Fact]
    public void J37_InChineseOutlinesTappedInOrderWriteTheWords()
    {
        // Chinese is set before the root is built, so allowedCN shows and allowedOtherLang stays
        // hidden.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        var root = Root();
        var r = StepScene(root).AddComponent<ResignScript>();
        var s = r.gameObject;
        var words = B("Words", s);
        r.words = Enumerable.Range(0, 3).Select(i => B("Word", words, 100 * i)).ToArray();
        // Child 0 of each word is the outline Button and child 1 is the word image. o starts as
        // null so the lambda can refer to the component added on the same line.
        foreach (var w in r.words) { OutlineScript o = null; o = Btn(w, () => o.Clicked()).AddComponent<OutlineScript>(); Img(w); }
        r.pen = Btn(s, r.PenClicked);
        r.inTimeText = r.applyTimeText = r.contentText = Txt(s).GetComponent<Text>();
        r.allowedCN = B("CN", s); r.allowedOtherLang = B("Other", s);
        r.writeClips = Enumerable.Repeat(Clip("w", 0.2f), 4).ToArray();
        Start(root);
        GameObject Part(int i, int c) => r.words[i].transform.GetChild(c).gameObject;
        Assert.True(r.allowedCN.activeSelf && !r.allowedOtherLang.activeSelf && !Part(0, 0).activeSelf);
        Click(r.pen);
        // Tapping word 1 before word 0 does not write it.
        Click(Part(1, 0));
        Assert.False(Part(1, 1).activeSelf);
        // Taps 1.3 s apart, in word order, write all three words.
        for (int i = 0; i < 3; i++) { Run(1.3f); Click(Part(i, 0)); }
        Assert.All(r.words, w => Assert.True(w.transform.GetChild(1).gameObject.activeSelf));
        // ALL_WRITEN arrives between 1.1 s and 1.3 s after the last tap.
        Run(1.1f);
        Assert.Empty(Events(r));
        Run(0.2f);
        Assert.Equal(new[] { "ALL_WRITEN" }, Events(r));
    }

    [Fact]
    public void J38_YouthsRaiseHandsThenFallAsTheBulletPasses()
    {
        var root = Root();
        var l = StepScene(root, Clip("a", 2)).AddComponent<LieShootScript>();
        // The five youths stand at x = 100 to 500. Youth 0 gets no talk box.
        l.youths = Enumerable.Range(1, 5).Select(i => Img(l.gameObject, 100 * i)).ToArray();
        foreach (var y in l.youths.Skip(1)) Off(B("TalkBox", y)).AddComponent<TalkBox>();
        l.handsUpSprite = new Sprite(); l.deadSprite = new Sprite();
        l.bullet = Img(l.gameObject, 700); l.myTalkBox = Off(B("MyTalkBox", l.gameObject));
        // The root is activated without Start's extra 0.1 s, so the times below count from
        // activation.
        root.SetActive(true);
        Sprite Sp(int i) => l.youths[i].GetComponent<Image>().sprite;
        bool Talk(int i) => l.youths[i].GetComponentInChildren<TalkBox>(true).gameObject.activeSelf;
        Run(0.3f);
        // At 0.3 s, youth 1 has raised hands and is talking, and youth 2 has done neither. By 1.8
        // s, youth 4 has.
        Assert.True(Sp(1) == l.handsUpSprite && Talk(1) && Sp(2) == null && !Talk(2));
        Run(1.5f);
        Assert.True(Talk(4) && Sp(4) == l.handsUpSprite);
        l.OpenFire();
        // With the bullet at x 250, the youths at x 300, 400 and 500 fall within 0.1 s, and those
        // at 100 and 200 do not.
        l.bullet.transform.localPosition = new Vector3(250, 0, 0);
        Run(0.1f);
        Assert.Equal(new[] { false, false, true, true, true }, Enumerable.Range(0, 5).Select(i => Sp(i) == l.deadSprite));
        l.bullet.transform.localPosition = Vector3.zero;
        Run(0.7f);
        // With the bullet moved to 0, youth 1 falls too. Youth 0 keeps a null sprite but ends up
        // rotated 80 degrees, and the player's talk box shows.
        Assert.True(Sp(1) == l.deadSprite && Sp(0) == null && l.myTalkBox.activeSelf);
        Assert.Equal(80f, l.youths[0].transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void J39_HoldingTheButtonFillsTheBarUntilProgressMax()
    {
        var root = Root();
        var wc = StepScene(root, Clip("a", 3)).AddComponent<WC>();
        var s = wc.gameObject;
        var btn = Img(s);
        // MyButton receives raw pointer events through Send. The progress bar starts hidden.
        wc.btn = btn.AddComponent<MyButton>(); wc.progress = Off(B("Progress", s));
        var inner = (wc.progressInnerMask = B("Inner", wc.progress)).GetComponent<RectTransform>();
        wc.bubble = B("Bubble", s); wc.player1 = B("Player1", s); wc.player2 = Off(B("Player2", s));
        wc.player1Eye = Img(wc.player1);
        Start(root);
        wc.BeginIncubateMode();
        Send(btn, ExecuteEvents.pointerDownHandler);
        Run(4);
        Assert.True(wc.progress.activeSelf && !wc.bubble.activeSelf && wc.player2.activeSelf && !wc.player1.activeSelf);
        // A 4 s hold fills the inner mask to 325, half of the final 650, and swaps player1 for
        // player2.
        Assert.Equal(325, inner.sizeDelta.x, 1);
        Send(btn, ExecuteEvents.pointerUpHandler);
        Run(1);
        // Releasing for 1 s swaps the players back.
        Assert.True(wc.player1.activeSelf && !wc.player2.activeSelf);
        Send(btn, ExecuteEvents.pointerDownHandler);
        Run(3.9f);
        Assert.DoesNotContain("PROGRESS_MAX", Events(wc));
        Run(0.5f);
        // The second hold reaches 650 between 3.9 s and 4.4 s in. The button then hides, and
        // PROGRESS_MAX is sent once.
        Assert.True(inner.sizeDelta.x == 650 && !btn.activeSelf);
        Assert.Single(Events(wc), "PROGRESS_MAX");
    }

    // Restrict box (-300,-200)..(300,200), drop box (min,min)..(max,max-50), snap to (desti,desti).
    static T Drop<T>(GameObject go, GameObject fsm, float min, float max, float desti) where T : MonoBehaviour
    {
        // dynamic lets both drag types be set up through the same field names. A missing field
        // throws RuntimeBinderException when the test runs.
        dynamic p = go.AddComponent<T>();
        p.restrictMin = new Vector2(-300, -200); p.restrictMax = new Vector2(300, 200);
        p.dropMin = new Vector2(min, min); p.dropMax = new Vector2(max, max - 50);
        p.destiPosition = new Vector2(desti, desti);
        // Naming the success event after the type lets the panel's event list show which piece
        // succeeded.
        p.successedFsm = fsm; p.successedEvent = typeof(T).Name;
        return p;
    }

    [Fact]
    public void J40_PackageLiftAndPiecesDraggedIntoTheirDropBox()
    {
        var root = Root();
        var pack = F(B("Pack", root, 0, 0, typeof(PackDragScript)));
        var panel = F(Size(B("Panel", root), 800, 600));
        var piece = B("Piece", panel); var handle = B("Handle", panel);
        var card = B("Card", panel).GetComponent<RectTransform>();
        Drop<SmartDrag>(piece, panel, 100, 200, 150);
        var anchored = Drop<SmartDragWithAnchorPosi>(handle, panel, -200, -100, -150);
        anchored.target = card.gameObject; anchored.alwaysCanDrag = true;
        Start(root);

        // Drag offsets add up. A 99-unit lift snaps back to zero, while 80 + 80 = 160 snaps the
        // pack to y 100 and sends GET once.
        Drag(pack, Vector2.zero, new Vector2(0, 99));
        Assert.Equal(Vector3.zero, Pos(pack));
        Drag(pack, Vector2.zero, new Vector2(0, 80), new Vector2(0, 80));
        Assert.Equal(new Vector3(0, 100, 0), Pos(pack));
        Assert.Equal(new[] { "GET" }, Events(pack));
        // Clamped to (300,200) first, so the end lands one unit past the drop box, then on its corner.
        var far = new Vector2(1000, 1000);
        // The drop box for this piece is (100,100)..(200,150). Clamped to (300,200), the offset
        // (−99,−50) ends at (201,150), just outside it.
        Drag(piece, Vector2.zero, far, new Vector2(-99, -50));
        Assert.Equal(Vector3.zero, Pos(piece));
        // (300,200) + (−100,−50) ends at (200,150), exactly on the drop box corner.
        Drag(piece, Vector2.zero, far, new Vector2(-100, -50));
        Drag(piece, Vector2.zero, new Vector2(-50, 0));
        Assert.Equal(new Vector3(150, 150, 0), Pos(piece));
        Drag(handle, Vector2.zero, new Vector2(-120, -160));
        // (−120,−160) falls inside (−200,−200)..(−150,−150)? No: inside (−200,−200)..(−100,−150).
        // It moves the target card to (−150,−150), not the handle.
        Assert.Equal(new Vector2(-150, -150), card.anchoredPosition);
        Assert.Equal(new[] { "SmartDrag", "SmartDragWithAnchorPosi" }, Events(panel));
        // Still draggable, but a later miss is a miss: back where it began, no second success.
        Drag(handle, Vector2.zero, new Vector2(100, 0));
        Assert.Equal((new Vector2(-150, -150), 2), (card.anchoredPosition, Events(panel).Count));
    }

    static Click Clicker(GameObject root, UnityAction<Click> onClick)
    {
        // The AudioManager is created before the root is activated, so AudioManager.instance
        // exists for the click sound.
        Make("AudioManager", root).AddComponent<AudioManager>();
        var c = OnClick(F(Img(root)), onClick);
        // Clicks send CLICKED to the component's own object.
        c.fsmGameObject = c.gameObject; c.fsmEventName = "CLICKED";
        c.clickClip = Clip("tap", 0.3f);
        return c;
    }

    [Fact]
    public void J41_ClickSendsEventUnityEventAndSoundHoverShowsImage()
    {
        var root = Root();
        Click got = null;
        var c = Clicker(root, x => got = x);
        var img = Img(root).GetComponent<Image>();
        img.color = Color.red; img.gameObject.AddComponent<HoverShow>();
        Start(root);
        Click(c.gameObject);
        Assert.Equal(new[] { "CLICKED" }, Events(c));
        // The UnityEvent receives the Click component itself, and the effect source is playing the
        // click clip.
        Assert.True(got == c && AudioManager.instance.efxSource.isPlaying);
        // HoverShow keeps the color but sets alpha to zero. Enter restores it and exit clears it
        // again.
        Assert.Equal(new Color(1, 0, 0, 0), img.color);
        Send(img.gameObject, ExecuteEvents.pointerEnterHandler);
        Assert.Equal(Color.red, img.color);
        Send(img.gameObject, ExecuteEvents.pointerExitHandler);
        Assert.Equal(new Color(1, 0, 0, 0), img.color);
    }

    [Fact]
    public void Click_AfterStopWorkingDoesNothing()
    {
        var root = Root();
        int calls = 0;
        var c = Clicker(root, x => calls++);
        Start(root);
        c.StopWorking();
        Click(c.gameObject);
        // After StopWorking, a click sends no event, calls no listener and plays no sound.
        Assert.True(Events(c).Count == 0 && calls == 0 && !AudioManager.instance.efxSource.isPlaying);
    }

    [Fact]
    public void J42_HiddenObjectClickOpensInterfaceAndDisablesCollider()
    {
        var root = Root();
        // finished is reset on the shared master, since it outlives each test.
        FThLib.master.finished = false;
        Make("AudioManager", root).AddComponent<AudioManager>();
        Make("UI_Exit", root, typeof(Canvas)).GetComponent<Canvas>().enabled = false;
        var cp = Make("Object", root, typeof(CircleCollider2D), typeof(CP_Controller));
        var col = cp.GetComponent<CircleCollider2D>();
        cp.GetComponent<CP_Controller>().clickedClip = Clip("found", 0.5f);
        Start(root);
        // The controller renames its object to CP at start.
        Assert.Equal("CP", cp.name);
        cp.SendMessage("OnMouseOver");
        // Hover comes from SendMessage. Mouse button 0 is held through the test host, not through
        // a real pointer.
        Host.SetMouseButton(0, true);
        Run(0.1f);
        Assert.True(GameObject.Find("hand") != null && !col.enabled && AudioManager.instance.efxSource.isPlaying);
        // Destroying the Interface child found under CP gives the collider back within 0.1 s.
        UnityEngine.Object.Destroy(FThLib.master.getChildFrom("Interface", cp));
        Run(0.1f);
        Assert.True(col.enabled);
    }

    [Fact]
    public void J43_FsmTimingsAreTakenFromClipsAndPositionsAtStart()
    {
        var root = Root();
        Gui(root);
        Chapter<ChapterBaseManager>(root);
        var b = Make("Balcony", root).AddComponent<Balcony>();
        var bf = Fsm(b.gameObject, "Main");
        // mvDisX = 380 − (−120) = 500, the distance from the window to its anchor.
        b.window = B("Window", root, -120); b.anchorForWindow = B("Anchor", root, 380);
        PlayMakerFSM StepWith<T>(params float[] secs) where T : Component
        {
            // Each duration becomes one empty step entry with a clip of that length. The script
            // and the FSM named Main go on the step's object.
            var st = MakeStep("Step", root, secs.Select(x => "").ToArray(), secs.Select(x => Clip("c", x)).ToArray());
            st.gameObject.AddComponent<T>();
            return Fsm(st.gameObject, "Main");
        }
        var man = StepWith<ManWithArt>(2, 3);
        var phono = StepWith<Phonograph>(4);
        var world = StepWith<WorldScript>(5);
        var fade = StepWith<FadeWithTextScript>(5, 2, 4, 1.5f);
        Start(root);
        // Rounding to five decimals keeps float error out of the comparisons.
        double V(PlayMakerFSM f, string n) => Math.Round(f.Fsm.GetFsmFloat(n).Value, 5);
        // inDt, inDt2 and fadeBlackDt equal their clip lengths. floatDt comes out as 1.0 from a 5
        // s clip.
        Assert.Equal(new[] { 500, 2, 3, 4, 1.0 }, new[] { V(bf, "mvDisX"), V(man, "inDt"), V(man, "inDt2"), V(phono, "fadeBlackDt"), V(world, "floatDt") });
        Assert.Equal(new[] { 3.0, 1.2, 2.0, 1.5 }, new[] { "dt1", "dt2", "dt3", "dt4" }.Select(n => V(fade, n)));
        Assert.Equal(new[] { "BEGIN_FLOAT" }, Events(world));
    }
}
