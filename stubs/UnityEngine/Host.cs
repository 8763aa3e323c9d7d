// Stand-in for the Unity engine's player loop, Time, Input, Application and Debug, plus the host's
// small surface (Host): run frames of a given length, set the input for the next frame, reset the world.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>What a test or the example uses to play the engine's part.</summary>
    public static class Host
    {
        /// <summary>Runs frames: FixedUpdate and Rigidbody2D steps, pending Starts, Update, coroutines, tweens, LateUpdate,
        /// then destroys and a requested scene load take effect at the end of each frame.</summary>
        public static void RunFrames(int frames, float frameLength = 1f / 60)
        {
            for (int i = 0; i < frames; i++) RunFrame(frameLength);
        }

        public static void SetKey(KeyCode key, bool held) { Input.nextKeys[key] = held; }
        public static void SetMouseButton(int button, bool held) { Input.nextKeys[KeyCode.Mouse0 + button] = held; }
        public static void SetAxis(string axis, float value) { Input.nextAxes[axis] = value; }
        public static void SetButton(string button, bool held) { Input.nextButtons[button] = held; }

        /// <summary>Destroys every object, kills every tween and clears time, input and the scene, as a fresh start
        /// of the player; PlayerPrefs are read again from their file.</summary>
        public static void Reset()
        {
            foreach (var go in World.objects.ToList()) World.DestroyNow(go);
            World.objects.Clear(); World.behaviours.Clear(); World.pendingStart.Clear();
            World.coroutines.Clear(); World.destroyQueue.Clear();
            DG.Tweening.DOTween.KillAll();
            World.clock = 0; Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0; fixedAccum = 0;
            Input.Clear();
            SceneManagement.SceneManager.ResetScenes();
            PlayerPrefs.Reload();
            Event.current = new Event();
        }

        static double fixedAccum;

        static void ForEachBehaviour(string message)
        {
            foreach (var mb in World.behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) mb.Message(message);
        }

        static void RunStarts()
        {
            while (World.pendingStart.Count > 0)
            {
                var batch = World.pendingStart.ToList();
                World.pendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    mb.Message("Start");
                }
            }
        }

        static void RunFrame(float dt)
        {
            Time.frameCount++;
            World.clock += dt;
            Time.time = (float)World.clock;
            Input.NextFrame();

            fixedAccum += dt;
            while (fixedAccum >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                ForEachBehaviour("FixedUpdate");
                Rigidbody2D.MoveBodies(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            Time.unscaledDeltaTime = dt;

            RunStarts();
            ForEachBehaviour("Update");

            foreach (var co in World.coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready) co.Step();
            }
            World.coroutines.RemoveAll(c => c.done);

            DG.Tweening.DOTween.ManualUpdate(dt, dt);
            ForEachBehaviour("LateUpdate");

            Event.current = new Event { keyCode = Input.FirstKeyDown() };
            // OnGUI is sent once and only in a frame where a key went down, unlike Unity, which
            // calls OnGUI every frame and at least twice (a Layout event, then a Repaint).
            if (Event.current.keyCode != KeyCode.None) ForEachBehaviour("OnGUI");

            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (World.destroyQueue.Count > 0)
            {
                var queue = World.destroyQueue.ToList();
                World.destroyQueue.Clear();
                foreach (var o in queue) World.DestroyNow(o);
            }
            SceneManagement.SceneManager.SwapIfRequested();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// timeScale is only stored here: deltaTime, time and the fixed-step loop in RunFrame use
        /// the unscaled frame length, unlike Unity, where deltaTime and time are scaled by it and a
        /// timeScale of 0 stops FixedUpdate.
        /// </summary>
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        internal static readonly Dictionary<KeyCode, bool> nextKeys = new Dictionary<KeyCode, bool>();
        internal static readonly Dictionary<string, float> nextAxes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, bool> nextButtons = new Dictionary<string, bool>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), wasHeld = new HashSet<KeyCode>();
        static HashSet<string> buttons = new HashSet<string>(), wasButtons = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        internal static void NextFrame()
        {
            wasHeld = new HashSet<KeyCode>(held);
            wasButtons = new HashSet<string>(buttons);
            foreach (var kv in nextKeys) { if (kv.Value) held.Add(kv.Key); else held.Remove(kv.Key); }
            foreach (var kv in nextButtons) { if (kv.Value) buttons.Add(kv.Key); else buttons.Remove(kv.Key); }
            foreach (var kv in nextAxes) axes[kv.Key] = kv.Value;
        }

        internal static void Clear()
        {
            nextKeys.Clear(); nextAxes.Clear(); nextButtons.Clear();
            held.Clear(); wasHeld.Clear(); buttons.Clear(); wasButtons.Clear(); axes.Clear();
        }

        internal static KeyCode FirstKeyDown() { return held.Where(k => !wasHeld.Contains(k)).DefaultIfEmpty(KeyCode.None).Min(); }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !wasHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && wasHeld.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// A button or axis that was never set simply reads false or 0 in this stub, whereas Unity
        /// throws an ArgumentException for a name not defined in the Input Manager.
        /// </summary>
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttons.Contains(name) && !wasButtons.Contains(name); }
        public static float GetAxisRaw(string name) { return axes.TryGetValue(name, out var v) ? v : 0; }
        /// <summary>
        /// Returns the raw value unchanged, with no smoothing toward the target the way Unity's
        /// GetAxis applies it.
        /// </summary>
        public static float GetAxis(string name) { return GetAxisRaw(name); }
        public static bool anyKeyDown { get { return FirstKeyDown() != KeyCode.None; } }
    }

    public static class Application
    {
        public static bool isMobilePlatform { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>The folder of the player's data: the GAME_DATA_PATH environment variable, else
        /// ~/.local/share/Game (the user's local application data folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
            }
        }
        /// <summary>
        /// Does nothing here, while Unity closes the running player.
        /// </summary>
        public static void Quit() { }
    }

    public static class Debug
    {
        /// <summary>Log lines go to standard error only when the UNITY_LOG environment variable is set.</summary>
        static readonly bool echo = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_LOG"));
        static void Write(string level, object message) { if (echo) Console.Error.WriteLine(level + message); }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }

    public enum EventType { Repaint, KeyDown, KeyUp }

    /// <summary>The GUI event of the current OnGUI call.</summary>
    public class Event
    {
        public static Event current = new Event();
        public KeyCode keyCode;
        /// <summary>
        /// Only Repaint or KeyDown can occur, chosen by whether keyCode is set; Unity also delivers
        /// Layout, KeyUp, mouse and other event types.
        /// </summary>
        public EventType type { get { return keyCode == KeyCode.None ? EventType.Repaint : EventType.KeyDown; } }
    }
}
