// Stand-in for the rest of Unity's UnityEngine surface that the game's scripts call: PlayerPrefs (kept in
// a file under Application.persistentDataPath), Resources (reads the game's Resources folder beside the
// build output), TextAsset, Sprite, Font, components that only hold values (Camera, Canvas, CanvasGroup,
// SpriteRenderer, Animator, colliders; no rendering runs), enums and attributes. Rigidbody2D moves its
// object by its velocity on each fixed step and does nothing more: no gravity and no colliders (the host
// sends contacts as OnCollisionEnter2D / OnTriggerEnter2D messages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// PlayerPrefs keeps one lazily loaded dictionary whose values carry an i:, f: or s: type
    /// prefix, so a getter of another type returns its default. Reload drops the cache so that the
    /// next access rereads the file.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        /// <summary>
        /// Every setter and delete rewrites the file at once, whereas Unity writes PlayerPrefs to
        /// disk only on Save or when the application quits.
        /// </summary>
        static void Set(string key, string v) { Values[key] = v; Save(); }
        static string Get(string key) { return Values.TryGetValue(key, out var v) ? v : null; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        public static void SetInt(string key, int value) { Set(key, "i:" + value); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key);
            return v != null && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            var v = Get(key);
            return v != null && v.StartsWith("f:") ? float.Parse(v.Substring(2), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            var v = Get(key);
            return v != null && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/&lt;path&gt;.* from beside the build output as a TextAsset; null when absent.</summary>
        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            // Any type but TextAsset or Object gives null here, whereas Unity also loads sprites,
            // fonts and other asset types from Resources.
            if (type != typeof(TextAsset) && type != typeof(Object)) return null;
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
        }
    }

    public class Sprite : Object { public Rect rect; }
    public class Font : Object { }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Keeps the triggers set, in order, for the host to read.</summary>
    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool isKinematic;
        /// <summary>
        /// Adds the force straight to velocity and ignores mass and the time step, where Unity's
        /// default force mode changes velocity by force times the fixed step over mass.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force; }

        internal static void MoveBodies(float dt)
        {
            foreach (var go in World.objects.ToList())
                if (go.activeInHierarchy)
                    foreach (var body in go.GetComponents<Rigidbody2D>())
                        go.transform.position += (Vector3)(body.velocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }

    public class Collision2D
    {
        public Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; private set; }
        public Collider2D collider { get { return gameObject.GetComponent<Collider2D>(); } }
        public Transform transform { get { return gameObject.transform; } }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        /// <summary>Straight lines between the keys (the curves the game builds are linear).</summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return b.time == a.time ? b.value : a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftShift = 304, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// Unity's Assert methods are compiled out of builds without UNITY_ASSERTIONS, but here the
        /// check always runs and a failure throws a plain Exception.
        /// </summary>
        public static void IsTrue(bool condition) { if (!condition) throw new Exception("Assertion failed"); }
        public static void IsNotNull(object value) { if (value == null) throw new Exception("Assertion failed: value is null"); }
    }
}
