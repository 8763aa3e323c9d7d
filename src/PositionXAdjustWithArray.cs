using UnityEngine;
using UnityEngine.UI;

public class PositionXAdjustWithArray : MonoBehaviour {

	// Use this for initialization
    public RectTransform[] array;
    public float xMargin = 30;
    // Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        Calc();
	}


    void Calc()
    {
        // Runs every frame, placing each element to the right of the previous one, so array order
        // is left to right.
        for (int i = 1; i < array.Length; i++)
        {
            PositionXAdjustWithLeft.Calc(array[i - 1], array[i], xMargin);
        }
    }
}
