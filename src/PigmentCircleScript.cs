using UnityEngine;

public class PigmentCircleScript : MonoBehaviour {

    public GameObject focusMark;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Hands the click to the DrawAvatarBig on the enclosing step, passing this circle.
    /// </summary>
    public void Clicked()
    {
        DrawAvatarBig drawHair = MiscUtil.GetStep(gameObject).GetComponent<DrawAvatarBig>();
        drawHair.PigmentCircleClicked(this);
    }
}
