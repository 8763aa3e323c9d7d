// Test helpers: a fresh engine world per test and the objects most chapter scenes hold
// (camera, GUI canvas with Subtitle, Bell and BellDescText, the AudioManager, the chapter manager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Application.isMobilePlatform = false;
        Application.systemLanguage = SystemLanguage.English;
        UnityEngine.Random.InitState(7);
        OptionControl.needSubtitle = true;
        Home.isWhiteTheme = false;
        AudioManager.instance = null;
    }

    /// <summary>An inactive scene root: objects built under it wake together when it is activated.</summary>
    protected static GameObject Root(string name = "Scene")
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    protected static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        return Scenes.Make(name, parent == null ? null : parent.transform, components);
    }

    protected static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        return Make(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
    }

    protected static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Make(name, parent, typeof(RectTransform)).AddComponent<T>();
    }

    /// <summary>An inactive holder for prefabs: what is built under it stays out of the running scene.</summary>
    protected static GameObject Holder(GameObject root)
    {
        var h = UI("Prefabs", root);
        h.SetActive(false);
        return h;
    }

    /// <summary>A Click on the object, its UnityEvent wired to the action as the scene file wires it.</summary>
    protected static Click OnClick(GameObject go, UnityEngine.Events.UnityAction<Click> action)
    {
        var c = go.AddComponent<Click>();
        (c.clickEvent = new Click.ClickAction()).AddListener(action);
        return c;
    }

    protected static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>Camera, GUI canvas (Subtitle with its white background, Bell, BellDescText) and the AudioManager.</summary>
    protected static GameObject Gui(GameObject root, params AudioClip[] clips)
    {
        var cam = Make("Main Camera", root, typeof(Camera));
        cam.tag = "MainCamera";
        var gui = UI("CanvasGUIPixel", root, typeof(Canvas));
        gui.tag = "CanvasGUIPixel";
        var subtitle = UI("Subtitle", gui, typeof(Text), typeof(CanvasGroup), typeof(Subtitle));
        var white = UI("White", subtitle, typeof(Image));
        subtitle.GetComponent<Subtitle>().white = white.GetComponent<RectTransform>();
        subtitle.GetComponent<Subtitle>().canvas = gui.GetComponent<RectTransform>();
        subtitle.SetActive(false);
        var bell = UI("Bell", gui, typeof(Image), typeof(Animator), typeof(Bell));
        bell.SetActive(false);
        UI("BellDesc", gui, typeof(Text), typeof(BellDescText));
        var audio = Make("AudioManager", root).AddComponent<AudioManager>();
        audio.clips = clips;
        return gui;
    }

    /// <summary>A step with its subtitle string IDs and clips, under the scene root.</summary>
    protected static Step MakeStep(string name, GameObject parent, string[] ids, params AudioClip[] clips)
    {
        var go = UI(name, parent);
        var step = go.AddComponent<Step>();
        step.subtitleStrIDs = ids;
        step.subtitleAudioClips = clips;
        return step;
    }

    protected static T Chapter<T>(GameObject root, params Step[] steps) where T : ChapterBaseManager
    {
        var go = Make("ChapterManager", root);
        go.tag = "ChapterManager";
        var m = go.AddComponent<T>();
        m.steps = steps.Select(s => s.gameObject).ToArray();
        return m;
    }

    protected static PlayMakerFSM Fsm(GameObject go, string name = "FSM")
    {
        var fsm = go.AddComponent<PlayMakerFSM>();
        fsm.FsmName = name;
        return fsm;
    }

    /// <summary>Every FSM event the object's FSMs received, in order.</summary>
    protected static List<string> Events(Component c) { return Events(c.gameObject); }
    protected static List<string> Events(GameObject go)
    {
        return go.GetComponents<PlayMakerFSM>().SelectMany(f => f.Fsm.ReceivedEvents).ToList();
    }

    protected static void Run(float seconds) { Host.RunFrames((int)Math.Ceiling(seconds * 60 - 1e-3)); }

    protected static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.RunFrames(1);
        Host.SetKey(key, false);
        Host.RunFrames(1);
    }

    protected static void Click(GameObject go)
    {
        ExecuteEvents.Execute(go, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>Delivers begin-drag, one drag per delta and end-drag, the pointer moving from start.</summary>
    protected static void Drag(GameObject go, Vector2 start, params Vector2[] deltas)
    {
        var data = new PointerEventData(null) { pressPosition = start, position = start };
        ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
        foreach (var d in deltas)
        {
            data.delta = d;
            data.position += d;
            ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
        }
        ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
    }
}
