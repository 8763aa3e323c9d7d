/*
 * Exercises self-contained play scenes: icon editing, an RPG fight with retries, the Kingdom home
 * and battle menus, a score-driven jump scene, the ending, breakout and the slingshot. Each
 * builder or test creates objects under an inactive root with the GameTest helpers and wires the
 * fields each script reads. It then activates the root with Start, which also runs 6 frames. Tests
 * drive the scripts by tapping click areas, dragging, setting axes or buttons through Host, and
 * calling public methods directly. They assert FSM events, alphas, sprites, texts, positions and
 * the active scene. Static flags are reset around every test.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.SceneManagement.SceneManager;
using GO = UnityEngine.GameObject;

public class PlayPiecesTests : GameTest, IDisposable
{
    /// <summary>
    /// The constructor calls Dispose, so both statics are cleared before each test, and xUnit calls
    /// Dispose again afterward. J29 is shown setting isEditMode to true.
    /// </summary>
    public PlayPiecesTests() { Dispose(); }
    public void Dispose() { ChapterKingdomRushHomeManger.isEditMode = false; ChapterJumpManager.instance = null; }

    /// <summary>
    /// Creates a child click area whose UnityEvent calls the given manager method, the way the
    /// scene wires it.
    /// </summary>
    static Click Area(GO parent, UnityEngine.Events.UnityAction<Click> action) => OnClick(UI("Area", parent), action);

    static GO Img(GO parent, float w = 100, float h = 100, float x = 0, float y = 0, string name = "Img")
    {
        var go = UI(name, parent, typeof(Image));
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GO Off(GO go) { go.SetActive(false); return go; }
    static GO Tool(GO parent, string fsm = "FSM") { var go = UI("Tool", parent); Fsm(go, fsm); return go; }
    static Text T(GO parent, string text = "T") { var t = Add<Text>("Text", parent); t.text = text; return t; }
    /// <summary>
    /// Returns the inner Fsm of the object's first PlayMakerFSM, for reading its variables.
    /// </summary>
    static HutongGames.PlayMaker.Fsm F(GO go) { return go.GetComponent<PlayMakerFSM>().Fsm; }
    /// <summary>
    /// Reads the alpha of the object's Image color. Tests use it to see fades finish.
    /// </summary>
    static float A(GO go) { return go.GetComponent<Image>().color.a; }
    static Sprite Spr(GO go) { return go.GetComponent<Image>().sprite; }
    /// <summary>
    /// Reads the parent's Text, because each number click area is created as a child of its number
    /// Text.
    /// </summary>
    static string Txt(Component c) { return c.transform.parent.GetComponent<Text>().text; }
    static GO Scene(params AudioClip[] clips) { var r = Root(); Gui(r, clips); return r; }
    static Step Step(GO parent, params AudioClip[] clips) { var s = MakeStep("Step", parent, new string[0], clips); Fsm(s.gameObject); return s; }
    /// <summary>
    /// Activates the root and runs 6 frames by default, so scripts have started before the test
    /// acts.
    /// </summary>
    static void Start(GO root, float t = 0.1f) { root.SetActive(true); Run(t); }
    static void Tap(params Component[] cs) { foreach (var c in cs) Click(c.gameObject); }

    /// <summary>
    /// Bundles the icon manager with the click areas a test taps.
    /// </summary>
    class Icon { public ModifyIcon m; public Click eraser, pencil, bird, corner; public Click[] nums; }

    static Icon BuildIcon()
    {
        var root = Scene();
        var step = Step(root);
        var go = step.gameObject;
        Chapter<ChapterBaseManager>(root, step);
        var m = go.AddComponent<ModifyIcon>();
        // The eraser and pencil tools carry FSMs named Main. The pencil also gets one short stroke
        // clip.
        m.eraser = Tool(go, "Main"); m.pencil = Tool(go, "Main"); m.pencilClips = new[] { Clip("p", 0.2f) };
        // The pig and the corner start hidden. The bird's erase area is 90 by 60 at the origin.
        m.bird = Img(go); m.pig = Off(Img(go)); m.corner = Off(Img(go)); m.birdEraseActArea = Img(go, 90, 60);
        var s = new Icon { m = m, eraser = m.eraserClickArea = Area(go, m.EraserClicked), pencil = m.pencilClickArea = Area(go, m.PencilClicked),
            bird = Area(go, m.BirdClicked), corner = Area(go, m.CornerClicked) };
        // The bird click area gets an Image and the HoverShow listed in hovers.
        s.bird.gameObject.AddComponent<Image>();
        m.hovers = new[] { s.bird.gameObject.AddComponent<HoverShow>() };
        m.titles = new[] { T(go), T(go), T(go) };
        m.titles[0].gameObject.AddComponent<LocalizeText>();
        // Three number Texts start at "0" and are tagged 7, 8 and 9. Each has a click area child
        // that calls NumClicked.
        s.nums = Enumerable.Range(7, 3).Select(i => { var n = T(go, "0"); n.gameObject.AddComponent<MyTag>().intTag = i; return Area(n.gameObject, m.NumClicked); }).ToArray();
        Start(root);
        return s;
    }

    [Fact]
    public void J26_IconEditingEraseBirdDrawPigNumbersAndCorner()
    {
        var s = BuildIcon();
        var m = s.m;
        // Erasing the bird stores three points in the eraser FSM. All three lie inside the plus or
        // minus 45 by plus or minus 30 box of the 90 by 60 erase area.
        Tap(s.eraser, s.bird);
        var pts = new[] { "pt1", "pt2", "pt3" }.Select(p => F(m.eraser).GetFsmVector3(p).Value);
        Assert.Equal(new[] { new Vector3(15, 30, 0), new Vector3(-45, -30, 0), new Vector3(45, -10, 0) }, pts);
        Assert.Equal("Untitled", m.titles[0].text);
        // Picking the pencil turns the bird's hover on within 0.1 s. Drawing on the bird then
        // fades the bird to 0 and the pig to 1 within 1.5 s, and hides the bird area.
        Tap(s.pencil);
        Run(0.1f);
        Assert.True(m.hovers[0].isWorking);
        Tap(s.bird);
        Run(1.5f);
        Assert.Equal((0f, 1f, false), (A(m.bird), A(m.pig), s.bird.gameObject.activeSelf));
        // Each tool gets one FOCUS when picked and one ACT when used.
        Assert.Equal(new[] { "FOCUS", "ACT", "FOCUS", "ACT" }, Events(m.eraser).Concat(Events(m.pencil)));
        m.ResetState();
        // After a reset, the eraser blanks all three numbers and titles[1]. The pencil then writes
        // each number's tag: 7, 8 and 9.
        Tap(s.eraser); Tap(s.nums);
        Assert.Equal(new[] { "", "", "", "" }, s.nums.Select(Txt).Append(m.titles[1].text));
        Tap(s.pencil); Tap(s.nums);
        Assert.Equal(new[] { "7", "8", "9" }, s.nums.Select(Txt));
        m.ResetState();
        // The pencil on the corner clears titles[2] and fades the corner in. Each finished edit
        // sends its own ICON event.
        Tap(s.pencil, s.corner);
        Run(1.5f);
        Assert.Equal(("", 1f), (m.titles[2].text, A(m.corner)));
        Assert.Equal(new[] { "ICON_1_FINISHED", "ICON_2_FINISHED", "ICON_3_FINISHED" }, Events(m));
    }

    [Fact]
    public void IconToolsToggleAndWrongOrderIsRefused()
    {
        var s = BuildIcon();
        // Read in order: three eraser taps toggle FOCUS, DEFAULT, FOCUS, and the pencil takes
        // focus. Its taps on the bird and a number do nothing, and its second tap drops it. The
        // corner tap is ignored. The eraser then refocuses and blanks only the first number, and
        // the last tap changes nothing.
        Tap(s.eraser, s.eraser, s.eraser, s.pencil, s.bird, s.nums[0], s.pencil, s.corner, s.eraser, s.nums[0], s.nums[0]);
        Assert.Equal(new[] { "FOCUS", "DEFAULT", "FOCUS", "DEFAULT", "FOCUS", "ACT" }, Events(s.m.eraser));
        Assert.Equal(new[] { "FOCUS", "DEFAULT" }, Events(s.m.pencil));
        Assert.Equal((false, false, true, "", "0"), (s.m.pig.activeSelf, s.m.corner.activeSelf, s.bird.gameObject.activeSelf, Txt(s.nums[0]), Txt(s.nums[1])));
        Assert.Empty(Events(s.m));
    }

    [Fact]
    public void J27_RpgFightChoiceCountdownReloadAndFourthChoiceFromFourthTry()
    {
        var root = Scene();
        // The fight is built as a prefab under an inactive holder. The running copy comes from the
        // outer step's RpgFightVirtual, which holds it as innerStepPrefab.
        var go = Step(Off(Make("Prefabs", root))).gameObject;
        var f = go.AddComponent<RpgFight>();
        f.rightContent = UI("Right", go, typeof(CanvasGroup));
        // The fight gets four move buttons, each with a Text and a FightChoiceBtn whose focus
        // anchor is a child.
        f.fightChoiceBtns = new GO[4].Select(_ => { var b = UI("Move", f.rightContent, typeof(LocalizeButton)); T(b); b.AddComponent<FightChoiceBtn>().focusAnchor = UI("A", b); return b; }).ToArray();
        f.chioceBtns = new GO[4].Select(_ => UI("C", go)).ToArray();
        f.triangle = Off(Tool(go)); f.countDownText = T(go, ""); f.continueLeftPart = Img(go, 100, 100, -200); f.continueRightPart = UI("R", go);
        (f.continueTipText = Tool(go)).AddComponent<Text>(); f.continueTipText.AddComponent<LocalizeText>();
        f.continueBtns = Off(UI("B", go)); f.continuePromptBtn = UI("P", go); f.continuePromptText = UI("P", go);
        f.tear = UI("T", go); f.continuePlayer = Img(go); f.dragonSign = Img(go);
        var outer = Step(root);
        var v = outer.gameObject.AddComponent<RpgFightVirtual>();
        v.innerStepPrefab = go;
        // From here on, f refers to the running copy under the outer step, not the prefab.
        f = v.innerScript = UnityEngine.Object.Instantiate(go, outer.transform).GetComponent<RpgFight>();
        Chapter<ChapterBaseManager>(root, outer);
        Start(root);

        // On the first try, the fourth choice and the continue prompt are hidden.
        Assert.False(f.chioceBtns[3].activeSelf || f.continuePromptBtn.activeSelf);
        var btn = f.fightChoiceBtns[1].GetComponent<FightChoiceBtn>();
        // Clicking move 1 puts the triangle at that button's anchor, sends a single SHAKE and
        // makes the right panel non-interactable.
        btn.Clicked();
        Assert.Equal((btn.focusAnchor.transform.position, "SHAKE", false), (f.triangle.transform.position, Events(f.triangle).Single(), f.rightContent.GetComponent<CanvasGroup>().interactable));
        // The countdown shows 8 at 1.25 s and 0 at 10.85 s, with the continue buttons still
        // hidden. By 12.05 s the buttons show, the right part is hidden, the left part has slid
        // from -200 to 0, and the tip is set.
        f.BeginCountDown();
        Run(1.25f);
        Assert.Equal("8", f.countDownText.text);
        Run(9.6f);
        Assert.Equal(("0", false), (f.countDownText.text, f.continueBtns.activeSelf));
        Run(1.2f);
        Assert.Equal((true, false, 0f, "Never give up!"), (f.continueBtns.activeSelf, f.continueRightPart.activeSelf, f.continueLeftPart.transform.localPosition.x, f.continueTipText.GetComponent<Text>().text));
        // Restart and then continue: tryCount is still 1 at 1.9 s and becomes 2 at 2.1 s. The old
        // copy is destroyed by then, and the new copy still hides its fourth choice.
        f.RestartClicked();
        f.ContinueClicked();
        Run(1.9f);
        Assert.Equal(1, v.tryCount);
        Run(0.2f);
        Assert.Equal((true, 2, false), (f == null, v.tryCount, v.innerScript.chioceBtns[3].activeSelf));
        // Two more continues, each given 2.1 s, bring tryCount to 4. The outer step still has one
        // child, so each retry replaces the copy. The fourth choice and the prompt are now shown.
        for (int i = 0; i < 2; i++) { v.innerScript.ContinueClicked(); Run(2.1f); }
        Assert.Equal((4, 1, true, true), (v.tryCount, outer.transform.childCount, v.innerScript.chioceBtns[3].activeSelf, v.innerScript.continuePromptBtn.activeSelf));
    }

    static ChapterKingdomRushHomeManger BuildHome(out Click[] tools, out Click title)
    {
        var root = Scene(Clip("ChopinOp9No2", 60));
        var m = Chapter<ChapterKingdomRushHomeManger>(root);
        m.startBtn = UI("Start", root, typeof(Button));
        // The start button calls StartClicked.
        m.startBtn.GetComponent<Button>().onClick.AddListener(m.StartClicked);
        m.pressStart = Tool(root); m.step = Tool(root);
        var field = m.studioText = Add<InputField>("Studio", root);
        // The studio field draws through the inner Text, and every value change goes to the
        // manager's handler.
        field.textComponent = m.studioInnerText = T(field.gameObject);
        field.onValueChanged.AddListener(m.OnTextInputValueChanged);
        m.eraser = Tool(root, "Main"); m.pencil = Tool(root, "Main"); m.magic = Tool(root); m.textTool = Tool(root);
        tools = new[] { m.eraserClickArea = Area(root, m.EraserClicked), m.pencilClickArea = Area(root, m.PencilClicked),
            m.magicClickArea = Area(root, m.MagicClicked), m.textToolClickArea = Area(root, m.TextToolClicked) };
        m.titleClickArea = (title = Area(root, m.TitleClicked)).gameObject;
        title.gameObject.AddComponent<Image>();
        // The title's HoverShow starts switched off.
        title.gameObject.AddComponent<HoverShow>().isWorking = false;
        m.titleOri = Img(root);
        // The English title starts hidden and holds two images, the second of them hidden.
        m.titleEn = Off(UI("TitleEn", root));
        Img(m.titleEn); Off(Img(m.titleEn));
        m.typeClips = new[] { Clip("type", 0.1f) };
        m.errorClip = Clip("error", 0.5f);
        Start(root, 1.1f);
        return m;
    }

    [Fact]
    public void J28_KingdomHomeTitleEditStudioRewriteAndStart()
    {
        var m = BuildHome(out var tools, out var title);
        var field = m.studioText;
        // After starting, press-start has shaken once, the studio line holds its default text and
        // the field is 302 wide.
        Assert.Equal(("SHAKE", "(c) Big Studio. All rights reserved.", 302f), (Events(m.pressStart).Single(), field.text, field.GetComponent<RectTransform>().sizeDelta.x));
        // Using the eraser, pencil and magic tools in turn, each followed by a title tap, fades
        // the original title out. After 3 s both English images are fully opaque, and each tool
        // got FOCUS then ACT.
        for (int i = 0; i < 3; i++) Tap(tools[i], title);
        Run(3);
        Assert.Equal(new[] { 0f, 1f, 1f }, new[] { m.titleOri }.Concat(m.titleEn.GetComponentsInChildren<Image>().Select(i => i.gameObject)).Select(A));
        Assert.All(new[] { m.eraser, m.pencil, m.magic }, t => Assert.Equal(new[] { "FOCUS", "ACT" }, Events(t)));

        // Picking the text tool and focusing the field hides that tool and leaves its click area
        // not working.
        Tap(tools[3]);
        field.ActivateInputField();
        Run(0.1f);
        Assert.False(m.textTool.activeSelf || tools[3].isWorking);
        while (field.text.Length > 0) field.text = field.text.Substring(0, field.text.Length - 1);
        const string fresh = "(c) My Own Studio";
        for (int i = 1; i <= fresh.Length; i++)
        {
            Assert.DoesNotContain("STUDIO_EDIT_FINISHED", Events(m.step));
            field.text += "x";
            Assert.Equal(fresh.Substring(0, i), field.text);
        }
        Assert.Equal(new[] { "ERASER_FIRST_CLICK", "STUDIO_EDIT_FINISHED" }, Events(m.step));
        // The finished field locks. The start button then loads KingdomDefenceScene1 within 2
        // frames.
        Assert.False(field.interactable);
        Click(m.startBtn);
        Run(0.02f);
        Assert.Equal("KingdomDefenceScene1", GetActiveScene().name);
    }

    [Fact]
    public void KingdomHomeRefusesWrongEditsAndOutOfOrderDeletes()
    {
        var m = BuildHome(out var tools, out var title);
        // Characters may be kept in order with gaps, so "ac" fits "abc". Reversed order ("ca") or
        // a character not in the line ("abd") is refused.
        Assert.True(m.CheckIfSubString("", "abc") && m.CheckIfSubString("ac", "abc"));
        Assert.False(m.CheckIfSubString("ca", "abc") || m.CheckIfSubString("abd", "abc"));
        // Tapping the title before any tool, or after the pencil or magic, leaves the English
        // title hidden, and neither tool acts.
        Tap(title, tools[1], title, tools[2], title);
        Assert.False(m.titleEn.activeSelf);
        Assert.DoesNotContain("ACT", Events(m.pencil).Concat(Events(m.magic)));
        // "Big Studio!" contains a '!', which the line does not have, and the field reverts to the
        // full default line.
        m.studioText.text = "Big Studio!";
        Assert.Equal("(c) Big Studio. All rights reserved.", m.studioText.text);
        // Once edited, the line is kept when the eraser is picked.
        Tap(tools[3]);
        m.studioText.ActivateInputField();
        Run(0.1f);
        // Shortening the line to its own opening "(c) Big Studio." is kept even after the eraser
        // is picked.
        m.studioText.text = "(c) Big Studio.";
        Tap(tools[0]);
        Assert.Equal("(c) Big Studio.", m.studioText.text);
    }

    [Fact]
    public void J29_KingdomBattleNextLevelsAchievementAndBackToWork()
    {
        const string pref = PrefDef.PREF_I_PLAYER_GOT_PROCRASTINATION_ACHIEV;
        var root = Scene();
        var m = Chapter<ChapterKingdomRushBattleManager>(root);
        m.nextLevelZone = UI("Zone", root);
        var btn = Add<Button>("Next", m.nextLevelZone);
        btn.onClick.AddListener(m.NextLevelClicked);
        (m.nextLevelText = T(btn.gameObject)).gameObject.AddComponent<LocalizeText>();
        m.achievement = Tool(root);
        Start(root);
        // Six next-level clicks show "Five more minutes" with no achievement yet. The seventh sets
        // the achievement pref to 1. The eleventh shows "No more levels" with the zone still up,
        // and the twelfth hides the zone and sends SHOW.
        Tap(btn, btn, btn, btn, btn, btn);
        Assert.Equal(("Five more minutes", 0), (m.nextLevelText.text, Events(m.achievement).Count));
        Tap(btn);
        Assert.Equal(("Really the last one", 1), (m.nextLevelText.text, PlayerPrefs.GetInt(pref)));
        Tap(btn, btn, btn, btn);
        Assert.Equal(("No more levels", true), (m.nextLevelText.text, m.nextLevelZone.activeSelf));
        Tap(btn);
        Assert.Equal((false, "SHOW"), (m.nextLevelZone.activeSelf, Events(m.achievement).Single()));
        // Going back to work turns on edit mode and loads the main menu within 2 frames, keeping
        // the pref at 1. A fresh manager with no next-level clicks sets the pref back to 0.
        m.WorkClicked();
        Run(0.02f);
        Assert.Equal((true, "KingdomDefenceMainMenu", 1), (ChapterKingdomRushHomeManger.isEditMode, GetActiveScene().name, PlayerPrefs.GetInt(pref)));
        Chapter<ChapterKingdomRushBattleManager>(Root()).WorkClicked();
        Assert.Equal(0, PlayerPrefs.GetInt(pref));
    }

    [Fact]
    public void J30_JumpScoreExactHitStartsSubtitleAndLeavingLoadsNextGame()
    {
        var root = Scene();
        var music = Make("MusicSource", root);
        // The scene's music object, shop canvas and game controller carry the tags and names used
        // to look them up.
        music.tag = "Music";
        UI("CanvasShop", root);
        var main = Tool(root);
        Make("Controller", root, typeof(ColorSwitchGame.CSGGameController)).tag = "GameController";
        // The jump manager lives on its own root, which is activated only after the scene root is
        // already active.
        var holder = Root("ChapterManager");
        holder.tag = "ChapterManager";
        var m = holder.AddComponent<ChapterJumpManager>();
        m.mainStep = main;
        m.nextNeedScore = 3;
        root.SetActive(true);
        Start(holder);
        // After starting, the main step's FSM holds the tagged music object.
        Assert.Same(music, F(main).GetFsmGameObject("musicSource").Value);
        // Score changes add up. 2 plus 2 gives 4, which overshoots the needed 3 with no event.
        // Then -1 lands exactly on 3 and sends BEGIN_SUBTITLE.
        m.ChangeScore(2);
        m.ChangeScore(2);
        Assert.Empty(Events(main));
        m.ChangeScore(-1);
        Assert.Equal(new[] { "BEGIN_SUBTITLE" }, Events(main));
        // Leaving loads XtremeNoBrakes within 2 frames. The shop canvas, the music object and the
        // manager are all gone.
        m.BeforeExist();
        Run(0.02f);
        Assert.Equal(("XtremeNoBrakes", true), (GetActiveScene().name, GO.Find("CanvasShop") == null && GO.Find("MusicSource") == null && m == null));
    }

    [Fact]
    public void J31_EndingPiesEyeEpilogueAndFadeHome()
    {
        // The stored 60 for choice 0 should appear as the first pie's 0.6 and "60%". The C# pref
        // of 0 pairs with the second pie's "You are not one of them".
        PlayerPrefs.SetInt(PrefDef.PREF_S_CHOICE_PER_PREFIX + 0, 60);
        PlayerPrefs.SetInt(PrefDef.PREF_I_PLAYER_CHOSSED_C_SHARP, 0);
        var root = Scene();
        var step1 = Step(root);
        var s1 = step1.gameObject;
        var m = Chapter<ChapterEndManager>(root, step1);
        m.step1 = step1; m.alarm = Make("Alarm", root, typeof(Animator)); m.alarmInterval = 2; m.endBgmCouraged = Clip("brave", 60); m.black = Img(root);
        var eye = (m.ellipse = UI("Ellipse", root)).AddComponent<EyeControl>();
        eye.skipBtn = Add<Button>("Skip", root); eye.blurWhite = Make("Blur", root, typeof(SpriteRenderer));
        eye.timeImage = Add<SpriteRenderer>("Time", root); eye.timeSprites = new[] { new Sprite() };
        // Two pie charts under step 1, each with an upper image, two lines and two texts.
        var pies = new GO[2].Select(_ => Tool(s1).AddComponent<PieChoice>()).ToArray();
        foreach (var p in pies)
        {
            var go = p.gameObject;
            p.upperLayer = Img(go).GetComponent<Image>(); p.lineR = UI("R", go); p.lineV = UI("V", go); p.textDesc = T(go); p.textPlayerChoice = T(go);
        }
        m.pies = pies.Select(p => p.gameObject).ToArray();
        var text = T(s1, "The end");
        text.fontSize = 40;
        Fsm(text.gameObject);
        var end = text.gameObject.AddComponent<EndText>();
        Start(root);

        Assert.Same(eye.timeSprites[0], eye.timeImage.sprite);
        Assert.Equal(new[] { 0.6f, 0.8f }, pies.Select(p => F(p.gameObject).GetFsmFloat("per").Value));
        Assert.Equal(new[] { "60% of players said yes", "You are one of them", "80% of players chose C#", "You are not one of them" }, pies.SelectMany(p => new[] { p.textDesc.text, p.textPlayerChoice.text }));
        // For the 40-point "The end" text, the FSM destination y comes out at 108.
        end.CalcDestinationY();
        Assert.Equal(108, F(text.gameObject).GetFsmFloat("y").Value, 3);
        // The ring loops for 2.05 s. Stopping it leads within 1.1 s to BEGIN_EPILOGUE and the
        // brave music. Three seconds later, the alarm animator has received alarm then normal.
        m.LoopRing();
        Run(2.05f);
        eye.StopClicked();
        Run(1.1f);
        Assert.Equal(new[] { "BEGIN_EPILOGUE" }, Events(s1));
        Assert.Same(m.endBgmCouraged, AudioManager.instance.musicSource.source.clip);
        Run(3);
        Assert.Equal(new[] { "alarm", "normal" }, m.alarm.GetComponent<Animator>().triggers);
        // With the end show complete and Fire1 held, no scene has loaded yet at 2.4 s. By 0.2 s
        // later, the black image is fully opaque and Home is active.
        m.endShowComplete = true;
        Host.SetButton("Fire1", true);
        Run(2.4f);
        Assert.Equal("", GetActiveScene().name);
        var black = m.black.GetComponent<Image>();
        Run(0.2f);
        Assert.Equal((new Color(0, 0, 0, 1), "Home"), (black.color, GetActiveScene().name));
    }

    static BreakoutScript BuildBreakout()
    {
        var root = Scene();
        // The ball prefab is 50 by 50 under an inactive holder.
        var ball = Img(Off(Make("Prefabs", root)), 50, 50);
        ball.AddComponent<BreakoutBall>();
        var area = Img(root, 1600, 900);
        var b = area.AddComponent<BreakoutScript>();
        // The area and both layers are 1600 by 900. The frames are 100 by 200 at x minus and plus
        // 500.
        b.ballPrefab = ball; b.ballLayer = Img(area, 1600, 900); b.shadowLayer = Img(area, 1600, 900);
        b.leftFrame = Img(b.ballLayer, 100, 200, -500); b.rightFrame = Img(b.ballLayer, 100, 200, 500);
        b.leftCornerText = T(area); b.rightCornerText = T(area); b.keycapLayer = UI("K", area); b.restartBtn = Off(UI("R", area)); b.promptFinger = UI("P", area);
        var sd = UI("ShadowDrag", area).AddComponent<ShadowDragScript>();
        sd.breakout = area; sd.shadowLayer = b.shadowLayer;
        var fd = UI("FrameDrag", area).AddComponent<RightFrameDragScript>();
        fd.breakout = area; fd.rightFrame = b.rightFrame; fd.boardLayer = b.ballLayer;
        Start(root);
        return b;
    }

    static float Y(GO go) { return go.transform.localPosition.y; }

    [Fact]
    public void J32_BreakoutFrameBallMissRestartShadowDragAndCornerSizes()
    {
        var b = BuildBreakout();
        // After starting, the right frame is widened to 536.
        Assert.Equal(536, b.rightFrame.GetComponent<RectTransform>().sizeDelta.x);
        // Holding up for 1.5 s stops the frame at y 350. That is the layer's half-height of 450
        // minus the frame's half-height of 100, so the frame stays inside the layer. The keycap
        // hint is then hidden.
        b.SetCanMoveBoard(); Host.SetAxis("Vertical", 1);
        Run(1.5f); Host.SetAxis("Vertical", 0);
        Assert.Equal((350f, false), (Y(b.rightFrame), b.keycapLayer.activeSelf));
        b.BeginBattle();
        Run(1.9f);
        var ball = b.balls[0];
        var x = ball.transform.localPosition.x;
        // One frame with a 0.02 step moves the ball 1.856 units: 464 divided by 5 is 92.8 per
        // second, times 0.02.
        Host.RunFrames(1, 0.02f);
        Assert.Equal(x + 464f / 5 * 0.02f, ball.transform.localPosition.x, 3);
        // After 5 s the restart button shows. Restarting destroys the old ball, leaves exactly one
        // new ball and hides the button.
        Run(5);
        Assert.True(b.restartBtn.activeSelf);
        b.RestartClicked();
        Run(0.02f);
        Assert.Equal((true, false, 1), (ball == null, b.restartBtn.activeSelf, b.balls.Count));

        var sd = b.GetComponentInChildren<ShadowDragScript>();
        sd.canDrag = true;
        // A 200-unit shadow drag sets the corner texts to 133 and 33 points.
        Drag(sd.gameObject, Vector2.zero, new Vector2(200, 0));
        Run(0.02f);
        Assert.Equal((133, 33), (b.leftCornerText.fontSize, b.rightCornerText.fontSize));
        // Another 300-unit drag leaves the shadow at 400, not yet at the end. Within 1.1 s it
        // reaches 800 and the end flag is set, with the corner fonts at 160 and 0.
        Drag(sd.gameObject, Vector2.zero, new Vector2(300, 0));
        Assert.Equal((400f, false), (b.shadowLayer.transform.localPosition.x, b.alreadyDragedToEnd));
        Run(1.1f);
        Assert.Equal((800f, true, 160, 0), (b.shadowLayer.transform.localPosition.x, b.alreadyDragedToEnd, b.leftCornerText.fontSize, b.rightCornerText.fontSize));
        // A clone that reaches the paddle fades out and leaves the scene.
        var clone = UnityEngine.Object.Instantiate(b.ballPrefab, b.ballLayer.transform);
        clone.GetComponent<BreakoutBall>().isCloned = true;
        b.BallReachedRightFrame(clone.GetComponent<BreakoutBall>());
        Run(1.1f);
        Assert.True(clone == null);
    }

    [Fact]
    public void BreakoutPaddleMovesOnlyWhenAllowedAndStaysInsideTheLayer()
    {
        var b = BuildBreakout();
        var fd = b.GetComponentInChildren<RightFrameDragScript>().gameObject;
        // Before SetCanMoveBoard, neither the held axis nor a drag moves the frame, and
        // alreadyMovedFrame stays false.
        Host.SetAxis("Vertical", -1);
        Run(0.5f);
        Drag(fd, Vector2.zero, new Vector2(0, 100));
        Assert.Equal((0f, false), (Y(b.rightFrame), b.alreadyMovedFrame));
        // Once moving is allowed, 2 s of down input reach the bottom limit of -350. A 100-unit
        // drag then moves the frame one for one to -250, and a 1000-unit drag stops at the top
        // limit of 350.
        b.SetCanMoveBoard(); Run(2);
        Assert.Equal(-350, Y(b.rightFrame));
        Host.SetAxis("Vertical", 0);
        Drag(fd, Vector2.zero, new Vector2(0, 100));
        Assert.Equal(-250, Y(b.rightFrame));
        Drag(fd, Vector2.zero, new Vector2(0, 1000));
        Assert.Equal(350, Y(b.rightFrame));
    }

    static SlingShotDragScript BuildSling()
    {
        var root = Scene();
        Chapter<ChapterBaseManager>(root);
        // The stone prefab is 40 by 40 under an inactive holder, with a SpeedObject.
        var stone = Img(Off(Make("Prefabs", root)), 40, 40, name: "Stone");
        stone.AddComponent<SpeedObject>();
        var layer = Img(root, 1000, 600);
        // The step gets five 8-second clips, and its FSM is named "FSM 1".
        var step = Step(root, Enumerable.Repeat(Clip("s", 8), 5).ToArray());
        step.GetComponent<PlayMakerFSM>().FsmName = "FSM 1";
        var s = step.gameObject.AddComponent<SlingshotScript>();
        s.stonePrefab = stone; s.stoneLayer = layer; s.rotAnchor = UI("Anchor", layer);
        s.player = Img(root); s.leftEye = Img(root); s.rightEye = Img(root);
        s.defaultOutsiderEye = new Sprite(); s.cuteOutsiderEye = new Sprite(); s.deadOutsiderEye = new Sprite(); s.slingPlayerSprite = new Sprite();
        var d = s.dragScrit = UI("SlingDrag", layer).AddComponent<SlingShotDragScript>();
        d.managerScript = s; d.player = s.player; d.rotAnchor = s.rotAnchor; d.indicator = Off(UI("Indicator", layer));
        // The two aim frames start hidden at x minus and plus 300, y 150. The drag script and the
        // manager share them.
        d.leftAimFrame = s.leftAimFrame = Off(Img(layer, 100, 100, -300, 150));
        d.rightAimFrame = s.rightAimFrame = Off(Img(layer, 100, 100, 300, 150));
        d.defaultSprite = new Sprite(); d.releasedSprite = new Sprite();
        Start(root);
        return d;
    }

    /// <summary>
    /// Keeps only the events ending in HURT, so hits can be compared without other FSM traffic.
    /// </summary>
    static string[] Hurts(Component c) { return Events(c).Where(e => e.EndsWith("HURT")).ToArray(); }

    [Fact]
    public void J33_SlingshotPullAimLaunchMissRestartThenHit()
    {
        var d = BuildSling();
        var s = d.managerScript;
        // The slingshot has written 2 into the FSM's turnDt.
        Assert.Equal(2, F(s.gameObject).GetFsmFloat("turnDt").Value);
        // A 30-unit pull is too short: the player keeps the default sprite and no stone is
        // spawned.
        Drag(d.gameObject, Vector2.zero, new Vector2(30, 0));
        Assert.Equal((d.defaultSprite, null), (Spr(s.player), GO.Find("Stone(Clone)")));
        // A 100-unit pull to the right fires. The player shows the released sprite and the left
        // aim frame appears, while the indicator hides and dragging locks. After 1.1 s the stone
        // is gone, dragging is back and the player shows the sling sprite.
        Drag(d.gameObject, Vector2.zero, new Vector2(60, 0), new Vector2(40, 0));
        Assert.Equal((d.releasedSprite, true, false, false), (Spr(s.player), s.leftAimFrame.activeSelf, d.indicator.activeSelf, d.canDrag));
        Assert.NotNull(GO.Find("Stone(Clone)"));
        Run(1.1f);
        Assert.Null(GO.Find("Stone(Clone)"));
        Assert.Equal((true, s.slingPlayerSprite, s.defaultOutsiderEye), (d.canDrag, Spr(s.player), Spr(s.leftEye)));

        // A pull of (100, -50) makes the left eye cute at once. Within 0.8 s LEFT_HURT arrives,
        // the left frame hides and the eye shows dead. The stone is gone 2.1 s later.
        Drag(d.gameObject, Vector2.zero, new Vector2(60, -30), new Vector2(40, -20));
        Assert.Same(s.cuteOutsiderEye, Spr(s.leftEye));
        Run(0.8f);
        Assert.Equal(new[] { "LEFT_HURT" }, Hurts(s));
        Assert.Equal((false, s.deadOutsiderEye), (s.leftAimFrame.activeSelf, Spr(s.leftEye)));
        Run(2.1f);
        Assert.Null(GO.Find("Stone(Clone)"));
    }

    [Fact]
    public void SlingshotClampsAimPerSideAndRightSideHits()
    {
        var d = BuildSling();
        // While the left side is the target, angles are kept within minus 80 to 80: 85 becomes 80
        // and -120 becomes -80, and 30 and -10 pass through.
        Assert.Equal(new[] { 80f, -80f, 30f, -10f }, new[] { 85f, -120f, 30f, -10f }.Select(d.ClampDeg));
        // After the left hurt ends, dragging is re-enabled and the player is mirrored to x scale
        // -1. Angles are now pushed out to at least 100 away from zero: 30 gives 100, -30 gives
        // -100 and 0 gives 100, while 150 and -170 are kept.
        d.managerScript.LeftHurtEnded();
        Assert.Equal((true, -1f), (d.canDrag, d.player.transform.localScale.x));
        Assert.Equal(new[] { 100f, -100f, 100f, 150f, -170f }, new[] { 30f, -30f, 0f, 150f, -170f }.Select(d.ClampDeg));
        // A pull of (-100, -50) to the left now hits the right side, giving RIGHT_HURT.
        Drag(d.gameObject, Vector2.zero, new Vector2(-60, -30), new Vector2(-40, -20));
        Run(0.8f);
        Assert.Equal(new[] { "RIGHT_HURT" }, Hurts(d.managerScript));
    }
}
