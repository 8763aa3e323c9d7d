using UnityEngine;
using UnityEngine.UI;

public class RefreshCanvasOrder : MonoBehaviour {

    public int order;
    private Canvas canvas;

	// Use this for initialization
	void Start () {
        canvas = GetComponent<Canvas>();
	}
	
	// Update is called once per frame
	void Update () {
        // Reapplied every frame, so a change made elsewhere is overwritten on the next frame.
        // Without a Canvas nothing happens.
        if (canvas)
        {
            canvas.overrideSorting = true;
            canvas.sortingOrder = order;
        }
	}
}
