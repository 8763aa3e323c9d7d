/*
 * Drives chapter three and four gameplay scripts inside hand-built scene graphs and checks their
 * visible results: transforms, texts, alpha, audio and the events each step or state machine
 * receives. The small static helpers build child objects, steps and prefabs, and the larger
 * builders (Ride, Barrage, Painting, Item) wire one scene each. Tests then call the scripts'
 * public methods or simulate drags and clicks, and use Run to let timed behaviour progress before
 * asserting. Every builder ends with Load, which activates the root and runs 0.1 s, so each
 * scene's own clock starts before the test acts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ChapterThreeFourTests : GameTest
{
    /// <summary>
    /// Creates a child of p at local (x, y) carrying components c; the x and y defaults let callers
    /// give only a position, as in B(g, 350), which sets x to 350.
    /// </summary>
    static GameObject B(GameObject p, float x = 0, float y = 0, params Type[] c)
    {
        var go = UI("o", p, c);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }
    /// <summary>
    /// Overload for callers that pass only component types; the child is placed at the parent's
    /// origin.
    /// </summary>
    static GameObject B(GameObject p, params Type[] c) => B(p, 0, 0, c);
    /// <summary>
    /// Adds a child holding a single component C and returns that component, so tests can reach the
    /// script and its object at once.
    /// </summary>
    static C N<C>(GameObject p) where C : Component => B(p, typeof(C)).GetComponent<C>();
    static GameObject Size(GameObject go, float w, float h) { go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h); return go; }
    /// <summary>
    /// Places the prefab template under Holder(root) rather than directly under root.
    /// </summary>
    static GameObject Prefab(GameObject root, params Type[] c) => B(Holder(root), c);
    static GameObject Wire(GameObject go, Action a) { OnClick(go, _ => a()); return go; }
    /// <summary>
    /// Passes true so the text is found even on an inactive child.
    /// </summary>
    static string Txt(GameObject go) => go.GetComponentInChildren<Text>(true).text;
    /// <summary>
    /// Builds a step with `lines` subtitles named S0, S1 and so on, each with a clip of s seconds;
    /// with the default 0 it has no subtitles at all.
    /// </summary>
    static Step S(GameObject root, int lines = 0, float s = 1)
    {
        var step = MakeStep("Step", root, Enumerable.Range(0, lines).Select(i => "S" + i).ToArray(), Enumerable.Range(0, lines).Select(i => Clip("c", s)).ToArray());
        // Keeps the step from starting its first subtitle itself, so tests choose which line
        // plays.
        step.autoBeginFirstSubtitle = false;
        Fsm(step.gameObject);
        return step;
    }
    static GameObject World() { var r = Root(); Gui(r); return r; }
    /// <summary>
    /// Uses the component's transform root, so any object in the scene can be passed.
    /// </summary>
    static void Load(Component c) { c.transform.root.gameObject.SetActive(true); Run(0.1f); }

    /// <summary>
    /// Bike scene: six subtitle clips of 1.6 s, the right bike mirrored to x scale -1, and a tiny
    /// notebook at y -70, which is the lowest position the drag tests expect it to keep.
    /// </summary>
    static BikeDragScript Ride()
    {
        var step = S(World(), 6, 1.6f);
        var bike = N<BikeDragScript>(step.gameObject);
        bike.manager = Chapter<Chapter3_2Manager>(step.transform.root.gameObject, step);
        bike.rightBike = B(bike.gameObject);
        bike.rightBike.transform.localScale = new Vector3(-1, 1, 1);
        B(step.gameObject, 0, -70, typeof(TinyNotebookDragScript));
        return bike;
    }

    [Fact]
    public void J20_BikeFlipsBackgroundScrollsOffNotebookLineTypesAndPasserByIsHit()
    {
        var bike = Ride();
        var m = bike.manager;
        var g = m.steps[0];
        var layer = Size(B(g), 400, 300);
        var tree = N<BkgObject>(layer);
        tree.bkgLayer = layer; tree.manager = m; tree.speedX = 300;
        var note = g.AddComponent<NotebookScript>();
        var talk = note.playerTalkbox = N<TalkBox>(g);
        talk.needTypewriter = true;
        N<Text>(talk.gameObject);
        talk.gameObject.SetActive(false);
        note.passerby = B(g, typeof(SpeedObject));
        note.hitCheck = B(g, 350);
        Load(m);
        Assert.Equal(new[] { tree }, m.bkgObjects);
        Drag(bike.gameObject, Vector2.zero, new Vector2(220, 0));
        // 220 screen units at scale 1 exceeds the 200 local units the other drag test uses as the
        // threshold, so the right bike turns to face forward.
        Assert.Equal(1, bike.rightBike.transform.localScale.x);
        var tiny = g.GetComponentInChildren<TinyNotebookDragScript>().transform;
        Drag(tiny.gameObject, Vector2.zero, new Vector2(0, 250));
        // The notebook started at -70; a 250 upward drag would reach 180, but the test expects it
        // clamped at 140.
        Assert.Equal(140, tiny.localPosition.y);
        Assert.Equal(new[] { "BIKE_OK", "NOTEBOOK_DRAGGED_OUT" }, Events(g));

        var typed = 0;
        // Wraps the talk box's current typeFinished callback after each click so every completed
        // line adds one to typed and still runs the previous handler.
        void Line(int i) { note.NotebookItemClicked(i); var f = talk.typeFinished; talk.typeFinished = () => { typed++; f(); }; }
        Line(1);
        Assert.Equal("S3", Txt(GameObject.FindGameObjectWithTag("CanvasGUIPixel")));
        // The test expects the whole line to be typed by 1.85 s, with one completion counted and
        // the matching SubtitleProcessFinished event sent.
        Run(1.85f);
        Assert.Equal("Report due today.", Txt(talk.gameObject));
        Assert.Equal(1, typed);
        Assert.Contains("SubtitleProcessFinished_3", Events(g));
        Assert.NotNull(tree);
        Run(0.4f); // past the layer's right edge plus one layer width
        Assert.True(tree == null);
        Assert.Empty(m.bkgObjects);

        note.PasserByLastMove(); // closes the gap of 300 in one second
        Run(0.9f);
        // 0.9 s is short of the one second needed to close the 300 gap, so no hit is expected yet;
        // the further 0.2 s passes it.
        Assert.DoesNotContain("HIT", Events(g));
        Run(0.2f);
        Assert.Equal("HIT", Events(g).Last());
        // After the hit the test expects the passer-by to stop, with its horizontal speed at 0.
        Assert.Equal(0, note.passerby.GetComponent<SpeedObject>().speedX);

        Line(0); // a shorter line after a longer one types from its first letter
        Run(0.15f);
        // After 0.15 s only the first letter is shown, so typing restarted instead of continuing
        // from the earlier, longer line.
        Assert.Equal("M", Txt(talk.gameObject));
        Run(1.6f);
        Assert.Equal("Meeting at nine.", Txt(talk.gameObject));
        Assert.Equal(2, typed);
    }

    [Fact]
    public void Drags_BikeSnapsBackUnlessDragged200LocalUnitsAndNotebookIsClamped()
    {
        var bike = Ride();
        var g = bike.manager.steps[0];
        bike.transform.localScale = new Vector3(2, 2, 1); // 200 local units = 400 on screen
        Load(bike);
        // At scale 2, 300 screen units are 150 local units; the expected 0.5 lies three quarters
        // of the way from -1 to 1, matching 150 of the 200 units.
        bike.OnDrag(new PointerEventData(null) { position = new Vector2(300, 50) });
        Assert.Equal(0.5f, bike.rightBike.transform.localScale.x, 3);
        // Dragging back past the start is expected to clamp the scale at -1 rather than go
        // further.
        bike.OnDrag(new PointerEventData(null) { position = new Vector2(-300, 0) });
        Assert.Equal(-1, bike.rightBike.transform.localScale.x);
        // 399 screen units is 199.5 local units, just under 200, so the bike is expected to snap
        // back without sending BIKE_OK.
        Drag(bike.gameObject, Vector2.zero, new Vector2(399, 0));
        Assert.Equal(-1, bike.rightBike.transform.localScale.x);
        Assert.Empty(Events(g));
        Drag(bike.gameObject, Vector2.zero, new Vector2(900, 0));
        Assert.Equal(1, bike.rightBike.transform.localScale.x);

        var tiny = g.GetComponentInChildren<TinyNotebookDragScript>().transform;
        // The first move would go 300 below -70; the notebook is held at -70, and the 139 upward
        // move then ends at 69.
        Drag(tiny.gameObject, Vector2.zero, new Vector2(0, -300), new Vector2(0, 139));
        Assert.Equal(69, tiny.localPosition.y, 3); // held at -70 first
        // Once it has reached 140, the later downward move is expected to leave it there.
        Drag(tiny.gameObject, Vector2.zero, new Vector2(0, 500), new Vector2(0, -500));
        Assert.Equal(140, tiny.localPosition.y);
        // Each event is expected once, even though both objects were dragged more than once.
        Assert.Equal(new[] { "BIKE_OK", "NOTEBOOK_DRAGGED_OUT" }, Events(g));
    }

    /// <summary>
    /// Barrage scene: a 1000 by 600 step with three orbits at x 550 and y 200, 0 and -200, and six
    /// subtitle clips of 0.5 s each.
    /// </summary>
    static BarrageScript Barrage()
    {
        var root = World();
        var step = S(root, 6, 0.5f);
        Chapter<Chapter3_2Manager>(root, step);
        var g = Size(step.gameObject, 1000, 600);
        var b = g.AddComponent<BarrageScript>();
        b.orbits = new[] { 200, 0, -200 }.Select(y => B(g, 550, y)).ToArray();
        // The bullet layer and stele2 share one object.
        b.bulletLayer = b.stele2 = B(g);
        b.blockBtn = B(g, typeof(Button), typeof(LocalizeButton), typeof(Text));
        // The block button's click goes straight to ButtonClicked, and the button starts hidden
        // until a comment is chosen.
        b.blockBtn.GetComponent<Button>().onClick.AddListener(b.ButtonClicked);
        b.blockBtn.SetActive(false);
        b.bulletTextPrefab = Size(Prefab(root, typeof(Text), typeof(LocalizeText), typeof(SpeedObject), typeof(BulletText)), 200, 40);
        Load(step);
        return b;
    }

    /// <summary>
    /// Lists only comments whose everOut flag is false.
    /// </summary>
    static BulletText[] Comments(BarrageScript b) => b.bulletLayer.GetComponentsInChildren<BulletText>().Where(c => !c.everOut).ToArray();

    /// <summary>
    /// Selects a comment, reads the block button's label, clicks it and runs 0.05 s so the block
    /// takes effect; the label is returned for checking.
    /// </summary>
    static string Block(BarrageScript b, BulletText c)
    {
        // The static pointer data is filled with the comment's own position before TextClicked is
        // called.
        GetLastPointerDataInfo.lastPointeEventData = new PointerEventData(null) { pressPosition = c.transform.position };
        c.TextClicked();
        string label = Txt(b.blockBtn);
        Click(b.blockBtn);
        Run(0.05f);
        return label;
    }

    [Fact]
    public void J21_CommentsFlyAndEightBlocksFinishTheLine()
    {
        var b = Barrage();
        var step = b.GetComponent<Step>();
        step.PlaySubtitleAtIndexDirectly(5);
        b.ShowFirstBarrage();
        b.ShowOtherBarrage();
        Run(0.05f);
        var first = Assert.Single(Comments(b));
        Assert.Equal("First!", Txt(first.gameObject));
        // Orbit 0 is the one built at y 200.
        Assert.Equal(200, first.transform.position.y); // orbit 0
        var labels = new List<string>();
        for (int i = 0; i < 8; i++)
        {
            // Waits in 0.05 s ticks, up to 100 ticks (5 s), until an unblocked comment is on
            // screen.
            for (int f = 0; f < 100 && Comments(b).Length == 0; f++) Run(0.05f);
            labels.Add(Block(b, Comments(b)[0]));
        }
        // The first five blocks show Block and the last three Block and report.
        Assert.Equal("Block Block Block Block Block and report Block and report Block and report Block and report", string.Join(" ", labels));
        Assert.False(b.blockBtn.activeSelf);
        // Eight blocks are expected to send the finish of subtitle 5 exactly once.
        Assert.Single(Events(step), "SubtitleProcessFinished_5");
        Run(3);
        // Three seconds after the eighth block, no comment is expected to remain on the layer.
        Assert.Empty(b.bulletLayer.GetComponentsInChildren<BulletText>());
    }

    [Fact]
    public void Barrage_BlockFreesTheOrbitAtOnceAndScrolledOffCommentsComeBackButBlockedNever()
    {
        var b = Barrage();
        b.ShowFirstBarrage();
        Run(0.05f);
        Block(b, Comments(b).Single());
        b.ShowOtherBarrage();
        // Blocking the first comment frees orbit 0, so the next comment is expected to take it.
        Run(1.05f);
        var second = Comments(b).Single();
        Assert.Equal(0, second.orbitIndex);
        var seen = new Dictionary<BulletText, string>();
        // Samples every unblocked comment for 200 ticks of 0.05 s (10 s), recording the last text
        // seen for each object.
        for (int f = 0; f < 200; f++) { foreach (var c in Comments(b)) seen[c] = Txt(c.gameObject); Run(0.05f); }
        Assert.Equal("Back to work, everyone.", seen[second]);
        // The second comment is expected to be destroyed once it scrolls off.
        Assert.True(second == null);
        Assert.DoesNotContain("First!", seen.Values);
        // A second object with the same text shows that the scrolled-off comment comes back as a
        // new one; the blocked First! never returns.
        Assert.True(seen.Values.Count(t => t == seen[second]) >= 2);
    }

    /// <summary>
    /// Two steps share one head, text, mask and label prefab; the bucket step starts inactive and
    /// is expected to run after the cloud step finishes.
    /// </summary>
    [Fact]
    public void J22_CloudsThenBucketsFillTheHeartMeter()
    {
        var root = World();
        var clouds = S(root);
        var bs = S(root);
        bs.gameObject.SetActive(false);
        var m = Chapter<Chapter3_3Manager>(root, clouds, bs);
        var head = B(root);
        var text = N<Text>(head);
        var c = clouds.gameObject.AddComponent<CuteCloudScript>();
        var b = bs.gameObject.AddComponent<BucketRollScript>();
        c.chapterManager = b.chapterManager = m;
        c.heartCleanPerText = b.heartCleanPerText = text.gameObject;
        // Mask and inner shadow are the same object for both scripts.
        c.shadowMask = b.shadowMask = c.shadowInner = b.shadowInner = B(head);
        c.headFrame = b.headFrame = head;
        c.addLabelPrefab = b.addLabelPrefab = Prefab(root, typeof(Text));
        c.zzzLayer = c.playerZzz = B(root);
        c.flyZzzPrefab = Prefab(root, typeof(Image));
        for (int i = 0; i < 5; i++)
        {
            var cloud = N<Cloud>(clouds.gameObject);
            // Each cloud gets two empty children, and its click reports to the cloud.
            B(cloud.gameObject); B(cloud.gameObject);
            Wire(cloud.gameObject, cloud.ReportClicked);
        }
        b.bucketLayer = B(bs.gameObject);
        b.buckets = Enumerable.Range(0, 6).Select(i => B(b.bucketLayer, typeof(Image), typeof(Bucket))).ToArray();
        b.bucketInHead = B(bs.gameObject, typeof(Image), typeof(Bucket));
        // The six layer buckets and the head bucket each get an empty child and a click that
        // reports to their Bucket.
        foreach (var k in b.buckets.Append(b.bucketInHead)) { B(k); Wire(k, k.GetComponent<Bucket>().BucketClicked); }
        b.player = B(bs.gameObject, typeof(Image));
        b.promptFinger = B(bs.gameObject);
        b.promptBtn = B(bs.gameObject);
        b.promptBtn.SetActive(false);
        Load(m);

        Assert.Equal("0 %", text.text);
        foreach (var cloud in clouds.GetComponentsInChildren<Cloud>()) Click(cloud.gameObject);
        Run(1.9f);
        // At 1.9 s the meter still reads 0 %, since it only rises when the zzz arrive.
        Assert.Equal("0 %", text.text);
        Run(0.2f); // each zzz reaches the player after 2 s
        Assert.Equal("42 %", text.text);
        Assert.Equal(new[] { "NEED_HIDE_SUBTITLE", "ALL_CLICKED" }, Events(clouds));

        clouds.Finish(); // as the step's graph does
        Run(0.1f);
        foreach (var k in b.buckets) Click(k);
        // Clicking the six layer buckets is expected to raise the meter from 42 % to 92 % without
        // finishing the step.
        Assert.Equal("92 %", text.text);
        Assert.Empty(Events(bs));
        Click(b.bucketInHead);
        // The head bucket is expected to bring the meter to 100 % and send ALL_CLICKED.
        Assert.Equal("100 %", text.text);
        Assert.Equal(new[] { "ALL_CLICKED" }, Events(bs));
        Assert.False(b.promptFinger.activeSelf);
        // Ten seconds later the prompt button is still expected to be hidden.
        Run(10.1f);
        Assert.False(b.promptBtn.activeSelf);
    }

    [Fact]
    public void J23_AnchorsStartTurnedAndTurnBackToRestOverTheReadTime()
    {
        var root = World();
        var types = new[] { typeof(WindmillScript), typeof(TreeScript), typeof(BirdGrassScript), typeof(FlyStoneScript) };
        // Builds one step for each of the four anchor scripts, in the same order as types.
        var steps = types.Select(t => S(root)).ToArray();
        var m = Chapter<Chapter3_4Manager>(root, steps);
        var anchors = new List<Transform>();
        foreach (var step in steps)
        {
            // windmill: clips 1..3 = 3 s; the others: clip 0 + firstWaitDt = 3 s
            step.subtitleAudioClips = new[] { Clip("a", 2.5f), Clip("b", 0.5f), Clip("c", 1), Clip("d", 1.5f) };
            // Sets firstWaitDt to 0.5, so the non-windmill scripts wait 2.5 + 0.5 = 3 s, the same
            // as the windmill's 0.5 + 1 + 1.5.
            step.GetComponent<PlayMakerFSM>().Fsm.GetFsmFloat("firstWaitDt").Value = 0.5f;
            var anchor = B(step.gameObject, typeof(CanvasGroup));
            // Every anchor rests at 10 degrees and starts inactive.
            anchor.transform.localRotation = Quaternion.Euler(0, 0, 10);
            anchor.SetActive(false);
            anchors.Add(anchor.transform);
            // The anchor was just added, so anchors.Count - 1 is this step's index into types;
            // dynamic lets one loop set the manager and rtAnchor fields on all four types.
            dynamic s = step.gameObject.AddComponent(types[anchors.Count - 1]);
            s.manager = m;
            s.rtAnchor = anchor;
        }
        steps[3].GetComponent<FlyStoneScript>().stone = B(root);
        Load(m);
        // The test expects the BirdGrass step's freeDt to be set to 0.5 at load.
        Assert.Equal(0.5f, steps[2].GetComponent<PlayMakerFSM>().Fsm.GetFsmFloat("freeDt").Value);
        for (int i = 0; i < 4; i++) ((dynamic)steps[i].GetComponent(types[i])).ShowRt();
        // 5 degrees a second over 3 s gives 15, so each anchor starts at 10 + 15 = 25.
        Assert.All(anchors, t => Assert.Equal(25, t.localEulerAngles.z, 2)); // 5 degrees a second
        Run(1.5f);
        // After 1.5 s, half the turn is undone: 25 - 7.5 = 17.5.
        Assert.All(anchors, t => Assert.Equal(17.5f, t.localEulerAngles.z, 0));
        Run(1.45f);
        // At 2.95 s no anchor has sent REACHED yet; it is expected just after 3 s, when it is back
        // at 10.
        Assert.All(steps, s => Assert.Empty(Events(s)));
        Assert.All(anchors, t => Assert.Equal(1, t.GetComponent<CanvasGroup>().alpha)); // faded in by 2/3 of the time
        Run(0.1f);
        Assert.All(anchors, t => Assert.Equal(10, t.localEulerAngles.z, 3));
        Assert.All(steps, s => Assert.Equal(new[] { "REACHED" }, Events(s)));
    }

    /// <summary>
    /// Painting scene with three steps: the egg wall, the record player and the avatar board; the
    /// old BGM is playing when the builder returns.
    /// </summary>
    static (PaintingShow, StylusDragScript, DrawAvatarBig) Painting()
    {
        var root = World();
        var paint = S(root);
        var record = S(root);
        var draw = S(root);
        var m = Chapter<Chapter4_1Manager>(root, paint, record, draw);
        m.goodBGM = Clip("Good", 30);

        var p = paint.gameObject.AddComponent<PaintingShow>();
        p.chapterManater = m;
        // Five aim anchors at y 100, spaced 150 apart from x -300 to 300.
        p.aimAnchors = new[] { -300, -150, 0, 150, 300 }.Select(x => B(root, x, 100)).ToArray();
        p.yAnchor = B(root, 0, -400);
        p.eggLayer = B(paint.gameObject);
        p.shineLayer = p.shinePrefab = B(root);
        p.eggPrefab = Prefab(root, typeof(CanvasGroup));
        Fsm(p.eggPrefab);
        var egg = p.eggPrefab.AddComponent<EggScript>();
        egg.blot = egg.touchArea = B(p.eggPrefab, typeof(Click));
        // An empty array, so no art type texts are used.
        p.artTypeTexts = new GameObject[0];

        var st = N<StylusDragScript>(record.gameObject);
        st.chapterManager = m;
        st.stick = B(st.gameObject);
        // The stick starts at 318 degrees, the angle the tests expect when it rests on the record.
        st.stick.transform.localRotation = Quaternion.Euler(0, 0, 318);
        st.disc1 = Fsm(B(root)).gameObject;
        st.disc2 = Fsm(B(root)).gameObject;

        var d = draw.gameObject.AddComponent<DrawAvatarBig>();
        d.brush = Fsm(B(root), "Main").gameObject;
        // Nine avatars sit 100 apart along x, each with a click frame that calls Clicked and a
        // coloured image; the nine coloured sprites are named Colored0 to Colored8.
        d.toneClips = new[] { Clip("t", 0.2f), Clip("t", 0.2f), Clip("t", 0.2f) };
        d.coloredSprits = Enumerable.Range(0, 9).Select(i => new Sprite { name = "Colored" + i }).ToArray();
        d.avatars = Enumerable.Range(0, 9).Select(i =>
        {
            var a = B(draw.gameObject, i * 100, 0, typeof(Image)).AddComponent<AvatarTinyScript>();
            a.clickFrame = Wire(B(a.gameObject, typeof(Image), typeof(HoverShow)), a.Clicked);
            a.coloredAvatar = B(a.gameObject, typeof(Image));
            return a.gameObject;
        }).ToArray();
        d.pigmentCircles = Enumerable.Range(0, 9).Select(i =>
        {
            var c = B(draw.gameObject, typeof(Image)).AddComponent<PigmentCircleScript>();
            c.focusMark = B(c.gameObject);
            return Wire(c.gameObject, c.Clicked);
        }).ToArray();
        d.promptFrame1 = Fsm(B(root)).gameObject;
        d.promptFrame2 = Fsm(B(root)).gameObject;
        d.promptTextbox = Fsm(B(root)).gameObject;
        d.promptTextbox.SetActive(false);
        d.promptBtn = B(root);
        Load(m);
        AudioManager.instance.PlayBGM(Clip("Old", 60));
        return (p, st, d);
    }

    // Drags the pointer around the stick's pivot by deg, clockwise.
    static void Sweep(StylusDragScript st, float deg)
    {
        float r = deg * Mathf.Deg2Rad;
        // Taken together, (0, -100) and the second vector give (-100 sin r, -100 cos r), which is
        // (0, -100) turned by deg on a circle of radius 100.
        Drag(st.gameObject, new Vector2(0, -100), new Vector2(-100 * Mathf.Sin(r), 100 - 100 * Mathf.Cos(r)));
    }
    /// <summary>
    /// Reads the stick's angle in degrees, as stored by Unity in the 0 to 360 range.
    /// </summary>
    static float Z(StylusDragScript st) => st.stick.transform.localEulerAngles.z;
    static bool Clickable(AvatarTinyScript a) => a.clickFrame.GetComponent<Click>().isWorking;
    static AvatarTinyScript[] Avatars(DrawAvatarBig d) => d.avatars.Select(g => g.GetComponent<AvatarTinyScript>()).ToArray();

    [Fact]
    public void J24_EggsThrownAndClearedStylusLiftedAndSetDownAvatarsSketchedAndColoured()
    {
        var (p, st, d) = Painting();
        var bell = GameObject.FindGameObjectWithTag("CanvasGUIPixel").GetComponentInChildren<Bell>(true).gameObject;
        p.ThrowEggs();
        // After 2.5 s each of the five eggs is expected to have received exactly one THROW.
        Run(2.5f);
        var eggs = p.eggLayer.GetComponentsInChildren<EggScript>();
        var fsm = eggs.Select(e => e.GetComponent<PlayMakerFSM>().Fsm).ToArray();
        Assert.All(fsm, f => Assert.Equal(new[] { "THROW" }, f.ReceivedEvents));
        Assert.Equal(new[] { -700f, -550, 400, 550, 700 }, eggs.Select(e => e.transform.position.x));
        Assert.Equal(new[] { -760f, -760, 760, 760, 760 }, fsm.Select(f => f.GetFsmVector3("rt").Value.z));
        // The bell is expected to stay hidden until the fifth egg reports its hit.
        foreach (var e in eggs) { Assert.False(bell.activeSelf); e.ReportHit(); }
        Assert.True(bell.activeSelf);
        // Only the first click sends an event and the fifth adds BLOT_CLEAR; the three between add
        // nothing.
        Assert.Equal(new[] { 1, 1, 1, 1, 2 }, eggs.Select(e => { e.Clicked(); return Events(p).Count; }).ToList());
        Assert.Equal(new[] { "ONE_EGG_CLICKED", "BLOT_CLEAR" }, Events(p));
        Run(0.6f);
        Assert.All(eggs, e => Assert.Equal(0, e.GetComponent<CanvasGroup>().alpha));

        Sweep(st, -30); // 348: off the disc, lifted
        // Lifting the stylus stops disc1 and the music.
        Assert.Equal(new[] { "STOP" }, Events(st.disc1));
        Assert.False(AudioManager.instance.musicSource.isPlaying);
        st.IntoMode2();
        Sweep(st, 40); // 360 - 40 = 320, on the disc
        Assert.Equal(318, Z(st), 3);
        // In mode two the stylus is expected to snap to 318, send STYLUS_PUT_ON and switch the
        // music to the Good clip.
        Assert.Equal(new[] { "PLAY_STOPPED", "STYLUS_PUT_ON" }, Events(st.chapterManager.steps[1]));
        Assert.Equal("Good", AudioManager.instance.musicSource.source.clip.name);

        var a = Avatars(d);
        foreach (var x in a) Click(x.clickFrame); // avatar 0 is drawn already and ignores the click
        Assert.Equal(new[] { "ALL_SKETCH_FINISHED" }, Events(d));
        for (int i = 0; i < 9; i++)
        {
            // Avatar i takes pigment 8 - i, so the last avatar gets pigment 0 and the Colored0
            // sprite.
            Click(d.pigmentCircles[8 - i]);
            Click(a[i].clickFrame);
            Assert.Equal(8 - i, a[i].colorIndex);
        }
        Assert.Equal("Colored0", a[8].coloredAvatar.GetComponent<Image>().sprite.name);
        Assert.Equal("COLOR_PAINT_FINISHED", Events(d).Last());
    }

    [Fact]
    public void Stylus_ReleaseWindowPutsBackInModeOneAndSetsDownInModeTwo()
    {
        var (p, st, d) = Painting();
        var record = st.chapterManager.steps[1];
        Sweep(st, 10); // 308: inside 300..330, back on the record
        // Landing inside the window snaps the stylus to 318 and starts disc1 and the music again.
        Assert.Equal(318, Z(st), 3);
        Assert.Equal(new[] { "STOP", "PLAY" }, Events(st.disc1));
        Assert.True(AudioManager.instance.musicSource.isPlaying);
        Sweep(st, -44); // 362 reads back as 2: off the disc, lifted
        Sweep(st, -60);
        // Only one PLAY_STOPPED is expected although the stylus was moved twice off the disc.
        Assert.Equal(new[] { "PLAY_STOPPED" }, Events(record));

        st.IntoMode2();
        Sweep(st, 10); // 350: off the disc, back to rest
        Assert.Equal(0, Z(st), 3);
        // Returning to rest in mode two sends nothing new.
        Assert.Single(Events(record));
        Sweep(st, 35);
        Assert.Equal(318, Z(st), 3);
        Assert.Equal("STYLUS_PUT_ON", Events(record).Last());
    }

    [Fact]
    public void Avatars_ColourClashShowsPromptsAndLeavesTheAvatarToColourAgain()
    {
        var (p, st, d) = Painting();
        var a = Avatars(d);
        foreach (var x in a) Click(x.clickFrame);
        Click(d.pigmentCircles[2]);
        Click(a[1].clickFrame);
        Click(d.pigmentCircles[2]);
        // Giving a[2] the pigment already used for a[1] is expected to be refused, with colorIndex
        // left at -1.
        Click(a[2].clickFrame); // the same pigment again
        Assert.Equal(-1, a[2].colorIndex);
        Assert.Equal(new[] { "SHAKE" }, Events(d.promptFrame1));
        Assert.Equal(a[2].transform.position, d.promptFrame2.GetComponent<PlayMakerFSM>().Fsm.GetFsmVector3("wdPosi").Value);
        Assert.Equal(new[] { "SHOW" }, Events(d.promptTextbox));
        Assert.True(d.promptTextbox.activeSelf);
        // While the prompt shows, none of the avatars accept clicks.
        Assert.All(a, x => Assert.False(Clickable(x)));
        Run(1.1f);
        // The refused colour is expected to have faded out after 1.1 s.
        Assert.Equal(0, a[2].coloredAvatar.GetComponent<Image>().color.a);

        Click(d.pigmentCircles[4]);
        // Picking another pigment hides the textbox; a[2] is clickable again and a[1], already
        // coloured, stays locked.
        Assert.Equal(new[] { "SHOW", "NEED_HIDE" }, Events(d.promptTextbox));
        Assert.True(Clickable(a[2]));
        Assert.False(Clickable(a[1]));
        Click(a[2].clickFrame);
        Assert.Equal(4, a[2].colorIndex);
    }

    static GameObject Item(GameObject root)
    {
        // Store item template: its star image and icon are the same Image.
        var item = Prefab(root, typeof(StoreAppItem));
        var i = item.GetComponent<StoreAppItem>();
        i.noText = N<Text>(item);
        i.titleText = N<Text>(item);
        i.rateCountText = N<Text>(item);
        i.rateStartImage = i.iconImage = N<Image>(item);
        return item;
    }

    [Fact]
    public void J25_StoreListsScrollAndOpenAndRoyalCountdownTicks()
    {
        var root = World();
        var s1 = S(root);
        var s2 = S(root);
        // Four clips of 2 s each; the test expects bgmFadeDt to be set to their sum, 8.
        var s3 = S(root, 4, 2);
        Chapter<ChapterBaseManager>(root, s1);
        var sprites = new[] { new Sprite(), new Sprite() };
        var a = s1.gameObject.AddComponent<AppStoreScan>();
        a.scrollContent = B(s1.gameObject);
        a.scrollContentTopAnchor = B(a.scrollContent);
        a.storeAppItemPrefab = Item(root);
        a.scrollBottomAnchor = B(root, 0, -500);
        a.scrollCenterAnchor = B(root, 0, -200);
        a.dragon = B(a.scrollContentTopAnchor);
        a.dragonSign = B(a.dragon, typeof(Image));
        a.iconSprits = a.rateStarSprites = sprites;
        var b = s2.gameObject.AddComponent<AppStoreScan2>();
        b.scrollContent = b.scrollView = b.scrollContentTopAnchor = B(s2.gameObject);
        b.storeAppItemPrefab = Item(root);
        b.iconSprits = b.rateStarSprites = sprites;
        // Asks the second list to put the Royal Game item first.
        b.needFirstOneRoyal = true;
        var r = s3.gameObject.AddComponent<RoyalGame>();
        r.timeText = B(s3.gameObject, typeof(Text));
        r.unlockPromptText = B(s3.gameObject, typeof(Text));
        Load(s1);
        // The royal countdown starts at 23 : 59 : 59 with a matching unlock prompt.
        Assert.Equal("23 : 59 : 59", Txt(r.timeText));
        Assert.Equal("Unlocks in 23 h 59 min 59 s", Txt(r.unlockPromptText));
        Assert.Equal(8, s3.GetComponent<PlayMakerFSM>().Fsm.GetFsmFloat("bgmFadeDt").Value);

        var items = a.scrollContentTopAnchor.GetComponentsInChildren<StoreAppItem>();
        Assert.Equal("1 2 3 4 5 6", string.Join(" ", items.Select(i => i.noText.text)));
        a.BeginScrollDown();
        Run(1);
        // One second of scrolling is expected to move the content up by 150.
        Assert.Equal(150, a.scrollContent.transform.localPosition.y, 0);
        Assert.Equal("7", items[0].noText.text); // the top one is reused below the last
        // Six items of height 100 with gaps of 2 take 6 × 102 = 612, so the reused top item lands
        // at -612.
        Assert.Equal(-612, items[0].transform.localPosition.y, 3); // 100 high, 2 apart
        a.EndScrollDown();
        Assert.Equal(-777, a.dragon.transform.localPosition.y, 3);
        Run(2.5f);
        Assert.Equal(new[] { "DRAGON_SHOW_COMPLETE" }, Events(s1));
        // 0.1 s of load, 1 s of scrolling and 2.5 s more make 3.6 s, taking 59 seconds down to 56.
        Assert.Equal("23 : 59 : 56", Txt(r.timeText)); // 3.6 s on

        var list = b.scrollContentTopAnchor.GetComponentsInChildren<StoreAppItem>();
        // The second list is expected to end at item 20.
        Assert.Equal("20", list.Last().noText.text);
        Assert.Equal("Royal Game", list[0].titleText.text);
        list[3].Clicked();
        // Clicking any item other than the first sends nothing.
        Assert.Empty(Events(s2));
        list[0].Clicked();
        Assert.Equal(new[] { "FIRST_ITEM_CLICKED" }, Events(s2));
    }
}
