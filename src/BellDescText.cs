using UnityEngine;

/// <summary>
/// Marks the Text beside the bell, so Step can find it and colour it like the subtitle.
/// </summary>
public class BellDescText : MonoBehaviour {
}
