// The start: plays the engine's part for the game's first scene (Loader) and for Home. It builds the
// objects those scene files would hold, runs frames and prints what the game's own classes do.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>A child object; it joins an inactive scene root, so Awake runs when the root is activated.</summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// The root starts inactive, so components added under it run no Awake until the builder has
    /// filled in their fields and activates the root.
    /// </summary>
    static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    /// <summary>The Loader scene: the AudioManager with its sources and named clips, and the Loader.</summary>
    public static void BuildLoader()
    {
        // The clip is 44100 × 30 samples at 44100 Hz on one channel, so it lasts 30 seconds; its
        // name "Wind" is what AudioManager.GetClip matches.
        var audio = Root("AudioManager").AddComponent<AudioManager>();
        audio.clips = new[] { AudioClip.Create("Wind", 44100 * 30, 1, 44100, false) };
        var loader = Root("Loader");
        loader.AddComponent<Loader>();
        // The AudioManager root is activated before the Loader root, so AudioManager.instance and
        // its sources exist by the time the Loader's Awake runs.
        audio.gameObject.SetActive(true);
        loader.SetActive(true);
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>The Home scene: camera, canvas, Home with three save slots, its buttons and overlays.</summary>
    public static Home BuildHome()
    {
        // Every field below is assigned while the root is inactive, so Home and each SaveItem see
        // them filled in when the root's activation wakes them.
        var root = Root("HomeScene");
        var camera = Make("Main Camera", root.transform, typeof(Camera));
        camera.tag = "MainCamera";
        var canvas = Make("Canvas", root.transform, typeof(RectTransform), typeof(Canvas));
        var startup = Make("Startup", canvas.transform, typeof(RectTransform), typeof(CanvasGroup));
        var home = Make("Home", canvas.transform).AddComponent<Home>();
        home.mainCamera = camera.GetComponent<Camera>();
        home.startupRoot = startup;
        home.fontChinese = new Font { name = "Chinese" };
        home.fontDefault = new Font { name = "Default" };
        home.title = Label("Title", startup.transform, "Title").gameObject;
        home.btnStart = Make("BtnStart", startup.transform, typeof(RectTransform), typeof(Button));
        // The Text sits on the button object itself; the output step later reads that Text to
        // print the Continue label.
        home.btnContinue = Make("BtnContinue", startup.transform, typeof(RectTransform), typeof(Text), typeof(Button), typeof(LocalizeButton)).GetComponent<Button>();
        // The listener is added here, so a simulated click on the button reaches
        // Home.ContinueClicked.
        home.btnContinue.onClick.AddListener(home.ContinueClicked);
        home.btnOtherSave = Make("BtnOtherSave", startup.transform, typeof(RectTransform), typeof(Text), typeof(Button)).GetComponent<Button>();
        home.overlay = Make("Overlay", canvas.transform, typeof(RectTransform), typeof(Image));
        home.overlay2 = Make("Overlay2", canvas.transform, typeof(RectTransform), typeof(Image));
        home.overlayStatic = Make("OverlayStatic", canvas.transform, typeof(RectTransform), typeof(Image));
        home.demoText = Label("DemoText", startup.transform, "Demo").gameObject;
        // Slots take indexes 0 to 2; the printout adds one and shows them as slots 1 to 3.
        home.saveItems = new SaveItem[3];
        for (int i = 0; i < 3; i++)
        {
            var item = Make("SaveItem" + i, startup.transform, typeof(RectTransform)).AddComponent<SaveItem>();
            item.index = i;
            item.title = Label("Title", item.transform);
            item.lastTime = Label("LastTime", item.transform);
            item.avatar = Make("Avatar", item.transform, typeof(RectTransform), typeof(Image));
            item.aimFrame = Make("AimFrame", item.transform, typeof(RectTransform), typeof(Image));
            item.btnLoad = Make("BtnLoad", item.transform, typeof(RectTransform), typeof(Button));
            item.btnDelete = Make("BtnDelete", item.transform, typeof(RectTransform), typeof(Button), typeof(CanvasGroup));
            item.btnNew = Make("BtnNew", item.transform, typeof(RectTransform), typeof(Button));
            item.confirmRoot = Make("Confirm", item.transform, typeof(RectTransform), typeof(CanvasGroup));
            home.saveItems[i] = item;
        }
        // Activating the root wakes the whole scene at once, after all the wiring above is done.
        root.SetActive(true);
        return home;
    }
}

public static class Program
{
    /// <summary>
    /// This is static so the sceneLoaded handler can set it while frames run and Main can read it
    /// afterwards.
    /// </summary>
    static Home home;

    public static void Main()
    {
        Console.WriteLine("PlayerPrefs folder: " + Application.persistentDataPath);
        // The handler must be registered before the Loader is built, or a load of Home during the
        // first frames would go unseen and home would stay null.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("Scene loaded: " + scene.name);
            if (scene.name == "Home") home = Scenes.BuildHome();
        };
        Scenes.BuildLoader();
        Host.RunFrames(2);
        // GetInt without a default gives 0 when the pref was never written.
        Console.WriteLine("Launch count: " + PlayerPrefs.GetInt(PrefDef.PREF_I_LAUNCN_COUNT));
        // A null home means no scene named Home loaded within the two frames, so nothing else is
        // run.
        if (home == null) return;

        // One more frame lets the Home objects' Start methods run before their texts are read.
        Host.RunFrames(1);
        foreach (var item in home.saveItems)
            Console.WriteLine("Save slot " + (item.index + 1) + ": " + item.title.text + "  " + item.lastTime.text);
        Console.WriteLine("Continue button: " + home.btnContinue.GetComponent<Text>().text);
        Console.WriteLine("Pressing Continue");
        // A Button acts on this click only while it is active and interactable.
        ExecuteEvents.Execute(home.btnContinue.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        // The 200 frames give the scene change started by Continue time to complete before the
        // active scene is printed.
        Host.RunFrames(200);
        Console.WriteLine("Now in scene: " + SceneManager.GetActiveScene().name);
    }
}
