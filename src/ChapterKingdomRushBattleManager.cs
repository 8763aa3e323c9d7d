/*
 * Drives the battle screen. A next-level button shows a new localized line on each of its first
 * eleven clicks and then disappears. The click count sets the procrastination flag that
 * ChapterEndManager later reads for its third pie.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChapterKingdomRushBattleManager : ChapterBaseManager {

	public Text nextLevelText;
	public GameObject nextLevelZone;
	public GameObject achievement;
	public AudioClip buttonDestroyClip;
	public AudioClip buttonClickedClip;

	int nextLevelClickedIndex = 0;

	void Start () {
		base.Start ();

		if (!AudioManager.instance.musicSource.isPlaying) {
			AudioManager.instance.PlayBGM ("ChopinOp9No2");
			AudioManager.instance.musicSource.loop = true;
		}
	}

	void Update () {
		
	}

	public void UpdateText() {
		nextLevelText.GetComponent<LocalizeText> ().UpdateLocalize ();
	}

	public void NextLevelClicked() {
		nextLevelClickedIndex++;

		// active
		if (nextLevelClickedIndex <= 11) {
			var localizeText = nextLevelText.GetComponent<LocalizeText> ();
			localizeText.stringID = "CHAPTER_KR_NEXT_LEVEL_" + nextLevelClickedIndex;
			localizeText.UpdateLocalize ();
            AudioManager.instance.PlayEFX(buttonClickedClip, true);
        } 
		// destroy
		else {
			nextLevelZone.SetActive (false);
            AudioManager.instance.PlayEFX(buttonDestroyClip, true);
		}

		if (nextLevelClickedIndex == 7) {
			MiscUtil.SendFSMEvent (achievement, "SHOW");
			PlayerPrefs.SetInt (PrefDef.PREF_I_PLAYER_GOT_PROCRASTINATION_ACHIEV, 1);
		}
	}

	public void WorkClicked() {
		// Set before the load so that the home scene opens in edit mode.
		ChapterKingdomRushHomeManger.isEditMode = true;
		SceneManager.LoadScene ("KingdomDefenceMainMenu");

		// Leaving after six or fewer clicks clears the flag. With seven or more clicks, the value
		// written on the seventh click stays.
		if (nextLevelClickedIndex <= 6) {
			PlayerPrefs.SetInt (PrefDef.PREF_I_PLAYER_GOT_PROCRASTINATION_ACHIEV, 0);
		}
	}
}
