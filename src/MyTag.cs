using UnityEngine;

/// <summary>
/// Holds one integer for other scripts to read.
/// </summary>
public class MyTag : MonoBehaviour {
    public int intTag;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
