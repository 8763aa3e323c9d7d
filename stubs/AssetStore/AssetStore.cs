// Stand-in for the asset-store pieces the game's scripts name (Picker's scroll column, ColorSwitchGame's controller, FThLib's helpers) and for the namespaces they only name in `using` lines.
using System.Collections.Generic;
using UnityEngine;

namespace Picker
{
    // A picker column; the host sets velocity to say whether it is still scrolling (Vector2.zero = at rest).
    public class MassivePickerScrollRect : MonoBehaviour
    {
        public Vector2 velocity { get; set; }
    }
}

namespace ColorSwitchGame
{
    public class CSGGameController : MonoBehaviour { }
}

namespace FThLib
{
    public static class master
    {
        static readonly Dictionary<string, int> builtinLayers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        // What isFinish() reports; false unless the host sets it.
        public static bool finished;

        // Shows the hand cursor as a GameObject named "hand", or destroys it.
        public static void showHand(bool show)
        {
            var hand = GameObject.Find("hand");
            if (show) { if (hand == null) new GameObject("hand"); }
            else if (hand != null) Object.Destroy(hand);
        }

        public static Vector3 setThisZ(Vector3 v, float z) { return new Vector3(v.x, v.y, z); }

        // Unity's built-in layer numbers, and for any other name a number in 8..31 fixed by the name.
        public static void setLayer(string layerName, GameObject go)
        {
            int layer;
            if (!builtinLayers.TryGetValue(layerName, out layer))
            {
                uint h = 2166136261;
                foreach (char c in layerName) h = (h ^ c) * 16777619;
                layer = 8 + (int)(h % 24);
            }
            go.layer = layer;
        }

        public static bool isFinish() { return finished; }

        public static GameObject getChildFrom(string name, GameObject parent)
        {
            var t = parent.transform;
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).name == name) return t.GetChild(i).gameObject;
            return null;
        }

        // Opens the interface as a child GameObject named "Interface" under parent; closing it is destroying it.
        public static void showInterface(string name, GameObject go, Transform parent)
        {
            new GameObject("Interface").transform.SetParent(parent, false);
        }
    }
}

// Namespaces the scripts only name in `using` lines.
namespace LS { internal class Placeholder { } }
namespace TowerExt { internal class Placeholder { } }
namespace PlayMakerExt { internal class Placeholder { } }
namespace DigitalRuby { internal class Placeholder { } }
namespace HoloToolkit.Unity.InputModule { internal class Placeholder { } }
namespace NGUI_UGUI_Adapter { internal class Placeholder { } }
