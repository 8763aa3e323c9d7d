/*
 * Drives the game's start-up, home screen, save slots, options, pause layer, localised text and
 * layout helpers through a test host that runs frames and simulated seconds. Each test builds the
 * objects it needs, runs time forward and checks scene names, PlayerPrefs, UI text, colours and
 * audio volumes. A sceneLoaded handler registered in the constructor builds the Home screen
 * whenever the Home scene loads, so `home` and `version` are filled only after OpenHome. Dispose
 * unregisters that handler and clears the static edit-mode flag that J02 sets.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartHomeSaveTests : GameTest, IDisposable
{
    /// <summary>
    /// Save time stamps are expected to look like four-digit year, two-digit month and day, one
    /// space, then hours:minutes.
    /// </summary>
    const string Stamp = @"^\d{4}/\d\d/\d\d \d\d:\d\d$";
    Home home;
    Text version;

    /// <summary>
    /// One subscription per test instance; Dispose must remove it, or a later Home load would also
    /// run this instance's handler.
    /// </summary>
    public StartHomeSaveTests() { SceneManager.sceneLoaded += OnLoaded; }

    public void Dispose()
    {
        SceneManager.sceneLoaded -= OnLoaded;
        ChapterKingdomRushHomeManger.isEditMode = false;
    }

    // The host builds Home when it loads; a version text tagged 20 keeps its colour and font.
    void OnLoaded(Scene scene, LoadSceneMode mode)
    {
        // Other scenes such as the chapter levels are ignored, so `home` keeps the last Home that
        // was built.
        if (scene.name != "Home") return;
        home = Scenes.BuildHome();
        var go = UI("Version", home.startupRoot, typeof(Text), typeof(MyTag));
        go.GetComponent<MyTag>().intTag = 20;
        version = go.GetComponent<Text>();
        // Set to red here so J02 can check that the home theme recolours the title but leaves this
        // tagged text alone.
        version.color = Color.red;
    }

    static AudioManager Audio(params AudioClip[] clips)
    {
        var audio = Make("Audio", null).AddComponent<AudioManager>();
        audio.clips = clips;
        return audio;
    }

    static void OpenHome() { SceneManager.LoadScene("Home"); Host.RunFrames(2); }
    static string ActiveScene() { return SceneManager.GetActiveScene().name; }
    /// <summary>
    /// Returns -1 when the slot has no stored progress, which keeps "never saved" apart from a real
    /// progress of 0.
    /// </summary>
    static int Progress(int slot) { return PlayerPrefs.GetInt(PrefDef.PREF_S_SAVE_PROGRESS_PREFIX + slot, -1); }

    static void Launch()
    {
        Make("Loader", null, typeof(Loader));
        // One frame is enough for the loader to pick its target scene.
        Host.RunFrames(1);
    }

    [Fact]
    public void J01_FirstLaunchLoadsTheSaveLaterLaunchesOpenHome()
    {
        // Progress 3 in slot 1 sends the first launch to Chapter1_4; Host.Reset keeps PlayerPrefs,
        // because the launch count reaches 2 and the second launch lands on Home.
        SaveManager.SetCurrrentSaveIndex(1);
        SaveManager.SaveProcess(3);
        Launch();
        Assert.Equal("Chapter1_4", ActiveScene());
        Host.Reset();
        Launch();
        Assert.Equal("Home", ActiveScene());
        Assert.Equal(2, PlayerPrefs.GetInt(PrefDef.PREF_I_LAUNCN_COUNT));
    }

    [Fact]
    public void J02_HomeThemeFontsMusicSlotsThenContinueAndTestButton()
    {
        // A 30-second clip; after 10 seconds of play the second music source must have reached
        // volume 0.5.
        var audio = Audio(Clip("Wind", 30));
        SaveManager.SaveProcess(2);
        OpenHome();
        var title = home.title.GetComponent<Text>();
        Assert.Equal(Color.white, title.color);
        Assert.Equal(Color.red, version.color);
        Assert.Equal(Color.black, home.mainCamera.backgroundColor);
        Assert.Equal("Default", title.font.name);
        Assert.Null(version.font);
        Assert.Equal("Continue", home.btnContinue.GetComponent<Text>().text);
        Assert.Equal("Save 1", home.saveItems[0].title.text);
        Assert.Equal("Empty", home.saveItems[1].title.text);
        home.SaveItemClicked(1);
        Assert.True(home.saveItems[1].btnNew.activeSelf);
        Assert.False(home.saveItems[0].aimFrame.activeSelf);

        Assert.Equal("Wind", audio.musicSource2.source.clip.name);
        Run(10);
        Assert.Equal(0.5f, audio.musicSource2.volume, 4);

        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        // LangChanged has to be called after the language switch for the button text and title
        // font to update.
        home.LangChanged();
        Assert.Equal("继续", home.btnContinue.GetComponent<Text>().text);
        Assert.Equal("Chinese", title.font.name);

        Click(home.btnContinue.gameObject);
        // 2.6 seconds covers the fade before the level loads, and the music is faded to zero by
        // then.
        Run(2.6f);
        Assert.Equal("Chapter1_3", ActiveScene());
        Assert.Equal(0f, audio.musicSource2.volume);

        OpenHome();
        // On the second open the title is black, not white as on the first, so the theme is not
        // fixed across opens.
        Assert.Equal(Color.black, home.title.GetComponent<Text>().color);
        home.TestClicked();
        Run(2.6f);
        Assert.Equal("LoaderTest", ActiveScene());
        // LoaderTest.Test jumps to the main menu and sets the static edit-mode flag, which Dispose
        // resets.
        Make("LoaderTest", null).AddComponent<LoaderTest>().Test();
        Host.RunFrames(1);
        Assert.Equal("KingdomDefenceMainMenu", ActiveScene());
        Assert.True(ChapterKingdomRushHomeManger.isEditMode);
    }

    [Fact]
    public void J03_SlotKeepsProgressByNameAndTimeUntilDeleted()
    {
        SaveManager.SetCurrrentSaveIndex(2);
        // Chapter2_1 is stored as progress 5 in slot 2, together with a time stamp; slot 0 stays
        // empty.
        SaveManager.SaveProcessForName("Chapter2_1");
        Assert.Equal(5, Progress(2));
        Assert.Matches(Stamp, SaveManager.GetLastTimeForSaveIndex(2));
        Assert.False(SaveManager.HaveSave(0));
        SaveManager.LoadLevelBySave();
        Host.RunFrames(1);
        Assert.Equal("Chapter2_1", ActiveScene());

        // After deleting the only save, the time stamp reads as empty and loading falls back to
        // Chapter1_1.
        SaveManager.DeleteSave(2);
        Assert.False(SaveManager.HaveAnySaves());
        Assert.Equal("", SaveManager.GetLastTimeForSaveIndex(2));
        SaveManager.LoadLevelBySave();
        Host.RunFrames(1);
        Assert.Equal("Chapter1_1", ActiveScene());
    }

    static float[] Volumes(AudioManager a)
    {
        // Order is effects, music, second music, subtitle, matching the expected arrays in J04.
        return new[] { a.efxSource.source.volume, a.musicSource.source.volume, a.musicSource2.source.volume, a.subtitleSource.source.volume };
    }

    static OptionControl Options()
    {
        var root = Root();
        var opt = Make("Options", root).AddComponent<OptionControl>();
        opt.subtitleToggle = Add<Toggle>("Subtitle", root);
        opt.efxSlider = Add<Slider>("Efx", root);
        opt.bgmSlider = Add<Slider>("Bgm", root);
        opt.narSlider = Add<Slider>("Nar", root);
        // Listeners are wired by hand before the root is activated, so the option control sees its
        // sliders when it wakes.
        opt.subtitleToggle.onValueChanged.AddListener(opt.SubtitleChanged);
        opt.efxSlider.onValueChanged.AddListener(opt.EfxChanged);
        opt.bgmSlider.onValueChanged.AddListener(opt.BgmChanged);
        opt.narSlider.onValueChanged.AddListener(opt.NarratageChanged);
        root.SetActive(true);
        Host.RunFrames(1);
        return opt;
    }

    [Fact]
    public void J04_OptionsDriveAudioAndComeBackOnTheNextWake()
    {
        var audio = Audio();
        var opt = Options();
        // Defaults on a fresh run: music at full volume and subtitles on.
        Assert.Equal(1f, opt.bgmSlider.value);
        Assert.True(opt.subtitleToggle.isOn);
        opt.efxSlider.value = 0.3f; opt.bgmSlider.value = 0.6f; opt.narSlider.value = 0.4f;
        Click(opt.subtitleToggle.gameObject);
        // The bgm slider drives both music sources (0.6, 0.6), the narration slider drives the
        // subtitle source (0.4), and the click turns subtitles off.
        Assert.Equal(new[] { 0.3f, 0.6f, 0.6f, 0.4f }, Volumes(audio));
        Assert.False(OptionControl.needSubtitle);
        Assert.Equal(0, PlayerPrefs.GetInt(PrefDef.PREF_I_NEED_SUBTITLE, 1));

        Host.Reset();
        // A new AudioManager after the reset reads the stored volumes back without any options
        // screen present.
        audio = Audio();
        Assert.Equal(new[] { 0.3f, 0.6f, 0.6f, 0.4f }, Volumes(audio));
        opt = Options();
        Assert.Equal(0.6f, opt.bgmSlider.value);
        Assert.False(opt.subtitleToggle.isOn);
        var second = Audio();
        Host.RunFrames(1);
        // Unity's overloaded == reports the second manager as destroyed, and the first stays the
        // shared instance.
        Assert.True(second == null);
        Assert.Same(audio, AudioManager.instance);
    }

    [Fact]
    public void J05_EscapeShowsBacksOutHidesAndQuitFadesToHome()
    {
        Audio();
        var root = Root();
        Make("Main Camera", root, typeof(Camera)).tag = "MainCamera";
        var layer = UI("SuspendLayer", root).AddComponent<SuspendLayer>();
        Fsm(layer.gameObject);
        var options = Add<CanvasGroup>("Options", root);
        options.blocksRaycasts = false;
        layer.optionLayer = options.gameObject;
        layer.transitionLayer = UI("Transition", root, typeof(Image));
        layer.btnClickClip = Clip("Click", 0.3f);
        root.SetActive(true);
        // Escape shows the pause layer; while the options group blocks raycasts, Escape counts as
        // a back click; otherwise it hides the layer, and the next press shows it again.
        Press(KeyCode.Escape);
        options.blocksRaycasts = true;
        Press(KeyCode.Escape);
        options.blocksRaycasts = false;
        Press(KeyCode.Escape);
        Press(KeyCode.Escape);
        Assert.Equal(new[] { "SHOW", "BACK_CLICKED", "HIDE", "SHOW" }, Events(layer));

        // With the white theme the transition image starts white and fully transparent; quitting
        // also stamps slot 0.
        Home.isWhiteTheme = true;
        layer.QuitClicked();
        var image = layer.transitionLayer.GetComponent<Image>();
        Assert.Equal(new Color(1, 1, 1, 0), image.color);
        Assert.Matches(Stamp, SaveManager.GetLastTimeForSaveIndex(0));
        Run(1.4f);
        // At 1.4 seconds the Home load has not finished, so the active scene name is still empty;
        // by 1.6 seconds Home is active, the fade is opaque and the effects source is stopped at
        // volume 1.
        Assert.Equal("", ActiveScene());
        Run(0.2f);
        Assert.Equal("Home", ActiveScene());
        Assert.Equal(1f, image.color.a);
        Assert.False(AudioManager.instance.efxSource.isPlaying);
        Assert.Equal(1f, AudioManager.instance.efxSource.volume);
    }

    [Fact]
    public void J07_TextsButtonsTalkBoxAndTypewriterShowLocalisedStrings()
    {
        var root = Root();
        Make("AudioManager", root, typeof(AudioManager));
        var label = Add<Text>("Label", root).gameObject.AddComponent<LocalizeText>();
        label.stringID = "HOME_CONTINUE";
        var button = UI("Button", root, typeof(Button), typeof(LocalizeButton));
        button.GetComponent<LocalizeButton>().stringID = "HOME_NEW_GAME";
        var buttonText = Add<Text>("Text", button);
        var sized = Add<Text>("Sized", root);
        sized.gameObject.AddComponent<FontSizeForAlphabetLanguages>();
        var box = UI("Box", root).AddComponent<TalkBox>();
        box.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 10);
        var boxText = Add<Text>("Text", box.gameObject);
        boxText.fontSize = 20;
        box.stringID = "HOME_SAVES_EMPTY";
        box.needTypewriter = true; box.showAllTime = 1;
        box.talkFinishedFsm = Fsm(box.gameObject).gameObject; box.talkFinishedEvent = "TALK_DONE";
        var typer = Typer(root);
        root.SetActive(true);
        Host.RunFrames(1);
        Assert.Equal("Continue", label.GetComponent<Text>().text);
        Assert.Equal("New Game", buttonText.text);
        Assert.Equal(20, sized.fontSize);
        // Fitting "Empty" at font size 20 resizes the box from 300×10 to 90×84.
        Assert.Equal(new Vector2(90, 84), box.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal("", boxText.text);

        box.TypewriterShow();
        typer.SendMessage("TypewriterShow");
        // Half a second types two characters, and by 1.2 seconds the full word is shown and the
        // finish event has been sent.
        Run(0.5f);
        Assert.Equal("Em", boxText.text);
        Run(0.7f);
        Assert.Equal("Empty", boxText.text);
        Assert.Equal(new[] { "TALK_DONE" }, Events(box));
        // Erasing clears the text and sends the finish event a second time.
        box.TypeEmptyBack();
        Run(1.2f);
        Assert.Equal("", boxText.text);
        Assert.Equal(2, Events(box).Count);
        // The typer shows the raw string with its {0} placeholder unfilled.
        Assert.Equal("Save {0}", typer.GetComponent<Text>().text);
        // Typed again after the erase, and on empty lines, each show still finishes.
        box.TypewriterShow();
        Run(1.2f);
        Assert.Equal(("Empty", 3), (boxText.text, Events(box).Count));
        var empty = UI("Empty", root).AddComponent<TalkBox>();
        Add<Text>("Text", empty.gameObject);
        int typed = 0;
        empty.typeFinished = () => typed++;
        empty.TypewriterShow();
        // Set through reflection because the typer's type is reached only by name; both the empty
        // talk box and the empty string id must still call their finish callbacks.
        typer.GetType().GetField("typeFinished").SetValue(typer, (Action)(() => typed++));
        typer.stringID = "";
        typer.SendMessage("TypewriterShow");
        Run(5.1f);
        Assert.Equal(2, typed);
    }

    // TyperwriterText is internal to the game assembly.
    static LocalizeText Typer(GameObject root)
    {
        // Looked up by name in the game assembly and added as a LocalizeText so its stringID can
        // be set.
        var typer = (LocalizeText)UI("Typer", root, typeof(Text)).AddComponent(typeof(LocalizeText).Assembly.GetType("TyperwriterText"));
        typer.stringID = "HOME_SAVES_TITLE";
        return typer;
    }

    /// <summary>
    /// Builds a UI rect of the given size at a local position under the parent.
    /// </summary>
    static RectTransform Rect(string name, GameObject parent, float w, float h, float x, float y)
    {
        var rt = UI(name, parent).GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        rt.localPosition = new Vector3(x, y, 0);
        return rt;
    }

    [Fact]
    public void J08_LayoutHelpersPlaceUiEachFrame()
    {
        var root = Root();
        var canvas = UI("Canvas", root, typeof(Canvas), typeof(RefreshCanvasOrder));
        // The canvas order is forced back to 5 each frame; after it is set to 0 below, one frame
        // restores it.
        canvas.GetComponent<RefreshCanvasOrder>().order = 5;
        var label = Rect("Label", canvas, 200, 20, 0, 300);
        var text = label.gameObject.AddComponent<Text>();
        text.text = "abcd"; text.fontSize = 20;
        var afterLabel = Rect("AfterLabel", canvas, 60, 20, 500, 300);
        var x = canvas.AddComponent<PositionXAdjustWithLeft>();
        x.left = label; x.frame = afterLabel;
        var row = new[] { Rect("A", canvas, 40, 10, 0, 200), Rect("B", canvas, 60, 10, 0, 200), Rect("C", canvas, 20, 10, 0, 200) };
        var xs = canvas.AddComponent<PositionXAdjustWithArray>();
        // Each rect's centre follows the previous one by half of each width plus the margin: A at
        // 0, B at 0+20+10+30 = 60, C at 60+30+10+10 = 110.
        xs.array = row; xs.xMargin = 10;
        var above = Rect("Above", canvas, 100, 40, -300, 200);
        var below = Rect("Below", canvas, 100, 60, -300, 0);
        var y = canvas.AddComponent<PositionYAdjustWithAbove>();
        y.above = above; y.frame = below;
        var column = Rect("Column", canvas, 100, 100, 300, 0);
        var stack = new[] { Rect("0", column.gameObject, 100, 40, 0, 0), Rect("1", column.gameObject, 100, 60, 0, 0), Rect("2", column.gameObject, 100, 20, 0, 0) };
        column.gameObject.AddComponent<PositionYAdjustWithArray>();
        var content = Rect("Content", canvas, 100, 100, 0, -100);
        var scroll = content.gameObject.AddComponent<SetScrollContentHeight>();
        // Content height is the depth of the last child plus half its height plus padding: 470 +
        // 10 + 20 = 500.
        scroll.lastOne = Rect("Last", content.gameObject, 100, 20, 0, -470);
        scroll.bottomPadding = 20;
        var follower = Rect("Follower", canvas, 10, 10, 0, 7);
        var sync = follower.gameObject.AddComponent<SyncPosition>();
        sync.self = follower.gameObject; sync.target = above.gameObject;
        // Only x is synced: -300 + 10 = -290, while y stays at 7.
        sync.syncX = true; sync.xDiff = 10;
        var clock = Add<Text>("Clock", canvas);
        clock.gameObject.AddComponent<TimeRefresh>();
        var mover = Rect("Mover", canvas, 10, 10, 0, 0).gameObject.AddComponent<SpeedObject>();
        root.SetActive(true);
        Host.RunFrames(2);

        Assert.Equal(0f, afterLabel.localPosition.x, 3);
        Assert.Equal(new[] { 0f, 60f, 110f }, row.Select(r => r.localPosition.x));
        Assert.Equal(120, below.localPosition.y, 3);
        Assert.Equal(new[] { 0f, -80f, -150f }, stack.Select(r => r.localPosition.y));
        Assert.Equal(500, content.sizeDelta.y, 3);
        Assert.Equal(new Vector3(-290, 7, 0), follower.localPosition);
        Assert.Equal(5, canvas.GetComponent<Canvas>().sortingOrder);
        // The clock uses any separator between date parts and two spaces before the time.
        Assert.Matches(@"^\d{4}\D\d\d\D\d\d  \d\d:\d\d$", clock.text);

        // Two more characters in the label move the following frame from x 0 to 20.
        text.text = "abcdef";
        canvas.GetComponent<Canvas>().sortingOrder = 0;
        Host.RunFrames(1);
        Assert.Equal(20, afterLabel.localPosition.x, 3);
        Assert.Equal(5, canvas.GetComponent<Canvas>().sortingOrder);

        // 60 units per second for 1 second reaches 60; stopping twice and waiting 0.5 seconds adds
        // nothing, and one more second after Restart reaches 120.
        mover.speedX = 60;
        Run(1);
        Assert.Equal(60, mover.transform.localPosition.x, 3);
        mover.Stop();
        mover.Stop();
        Run(0.5f);
        mover.Restart();
        Run(1);
        Assert.Equal(120, mover.transform.localPosition.x, 3);
    }

    [Fact]
    public void DeleteMakesLowestRemainingSlotCurrentAndContinueWithNoSaveStartsSlotZero()
    {
        Audio(Clip("Wind", 30));
        // Slots 0, 1 and 2 get progress 4, 5 and 6.
        for (int i = 0; i < 3; i++)
        {
            SaveManager.SetCurrrentSaveIndex(i);
            SaveManager.SaveProcess(i + 4);
        }
        SaveManager.SetCurrrentSaveIndex(1);
        OpenHome();
        var items = home.saveItems;
        // Deleting makes the lowest remaining slot current: deleting 1 gives 0, deleting 0 gives
        // 2, and deleting 2 leaves no saves and index 0.
        items[1].ConfirmDelete();
        Assert.Equal("Empty", items[1].title.text);
        Assert.True(items[1].btnNew.activeSelf);
        Assert.Equal(0, SaveManager.GetCurrrentSaveIndex());
        items[0].ConfirmDelete();
        Assert.Equal(2, SaveManager.GetCurrrentSaveIndex());
        items[2].ConfirmDelete();
        Assert.Equal(0, SaveManager.GetCurrrentSaveIndex());
        Assert.False(SaveManager.HaveAnySaves());

        // Continue with no saves starts Chapter1_1 and writes progress 0 into slot 0.
        home.ContinueClicked();
        Run(2.6f);
        Assert.Equal("Chapter1_1", ActiveScene());
        Assert.Equal(0, Progress(0));
    }

    [Fact]
    public void SaveMovesOnlyForwardUnlessNewIgnoresNonLevelsAndLevelsClamp()
    {
        // Progress only moves forward: 3 and Chapter1_2 do not replace 7, and the extra true
        // argument forces 3 in.
        SaveManager.SaveProcess(7);
        SaveManager.SaveProcess(3);
        SaveManager.SaveProcessForName("Chapter1_2");
        Assert.Equal(7, Progress(0));
        SaveManager.SaveProcess(3, true);
        Assert.Equal(3, Progress(0));

        SaveManager.SetCurrrentSaveIndex(1);
        // Home is not a level, so nothing is saved and the slot's time stamp stays empty.
        SaveManager.SaveProcessForName("Home");
        Assert.False(SaveManager.HaveSave(1));
        Assert.Equal("", SaveManager.GetLastTimeForSaveIndex(1));
        // Progress 0 is stored as 0, not left at the -1 default.
        SaveManager.SaveProcess(0);
        Assert.Equal(0, Progress(1));

        // Progress past the last level maps to Chapter_end, and negative progress maps to
        // Chapter1_1.
        Assert.Equal("Chapter_end", LevelManager.GetLevelNameByProgress(40));
        Assert.Equal("Chapter1_1", LevelManager.GetLevelNameByProgress(-2));
    }

    [Fact]
    public void TalkBoxWidthCapsHeightNeverShrinksAndTypewriterResumesFromShownPrefix()
    {
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        var root = Root();
        Make("AudioManager", root, typeof(AudioManager));
        var box = UI("Box", root).AddComponent<TalkBox>();
        box.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 200);
        Add<Text>("Text", box.gameObject).fontSize = 20;
        box.stringID = "CHAPTER_1_4_25";
        var sized = Add<Text>("Sized", root);
        sized.gameObject.AddComponent<FontSizeForAlphabetLanguages>();
        var typer = Typer(root);
        // With clearing turned off, typing resumes after the text already shown instead of
        // starting again.
        typer.GetType().GetField("clearOnShow").SetValue(typer, false);
        root.SetActive(true);
        Host.RunFrames(1);
        // The long Chinese line leaves the box at 100×200: its width is capped and its height does
        // not shrink.
        Assert.Equal(new Vector2(100, 200), box.GetComponent<RectTransform>().sizeDelta);
        // The same helper that kept size 20 in J07 sets 14 under Chinese.
        Assert.Equal(14, sized.fontSize);

        var shown = typer.GetComponent<Text>();
        shown.text = "存档";
        typer.SendMessage("TypewriterShow");
        Run(0.6f);
        // After 0.6 seconds only the space after the existing prefix is added; by 2.1 seconds the
        // whole string is shown.
        Assert.Equal("存档 ", shown.text);
        Run(1.5f);
        Assert.Equal("存档 {0}", shown.text);
    }
}
