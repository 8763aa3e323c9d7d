using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoaderTest : MonoBehaviour {
	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update() {

	}

	public void Test() {
		SceneManager.LoadScene("KingdomDefenceMainMenu");
		// The flag is set after LoadScene is called. The scene loads after this frame, so the flag
		// is already set when it starts.
		ChapterKingdomRushHomeManger.isEditMode = true;
	}
}
