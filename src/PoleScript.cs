using UnityEngine;

public class PoleScript : MonoBehaviour {

    public int index;

    public GameObject poleAnchor;

    public GameObject peeMark;

    public GameObject elecLight;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Hands the click to DogTravel on the enclosing step, passing this pole so its index and
    /// anchors can be read.
    /// </summary>
    public void PoleClicked()
    {
        Step step = MiscUtil.GetStep(gameObject);
        DogTravel travel = step.GetComponent<DogTravel>();

        travel.PoleClicked(this);
    }
}
