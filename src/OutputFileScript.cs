using UnityEngine;

public class OutputFileScript : MonoBehaviour {

    /// <summary>
    /// Set by ProducerScript to the nine 0/1 digits shown in the file.
    /// </summary>
    public string fullText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
