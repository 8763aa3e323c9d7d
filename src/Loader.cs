using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour {
	// Use this for initialization
	void Start() {
		// The count persists in PlayerPrefs. Only the first launch skips Home and loads straight
		// into the save.
		var lauchCount = PlayerPrefs.GetInt(PrefDef.PREF_I_LAUNCN_COUNT, 0);
		lauchCount++;
		PlayerPrefs.SetInt(PrefDef.PREF_I_LAUNCN_COUNT, lauchCount);
		if (lauchCount == 1) {
			// 加载存档
			SaveManager.LoadLevelBySave();
		} else {
			// 直接进入Home
			SceneManager.LoadScene("Home");
		}
	}

	// Update is called once per frame
	void Update() {

	}
}
