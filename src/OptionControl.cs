/*
 * Options panel that shows the current audio volumes and subtitle preference, and writes each
 * change both to the live audio sources and to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionControl : MonoBehaviour {
	public Toggle subtitleToggle;
	public Slider efxSlider;
	public Slider bgmSlider;
	public Slider narSlider;
	public static bool needSubtitle = true;

	// Use this for initialization
	void Start() {
		// Subtitles default to on when no preference is stored; the preference is stored as 1 for
		// on and 0 for off.
		subtitleToggle.isOn = PlayerPrefs.GetInt(PrefDef.PREF_I_NEED_SUBTITLE, 1) == 1;
		efxSlider.value = AudioManager.instance.efxSource.overallVolume;
		bgmSlider.value = AudioManager.instance.musicSource.overallVolume;
		narSlider.value = AudioManager.instance.subtitleSource.overallVolume;
	}

	// Update is called once per frame
	void Update() {

	}

	public void EfxChanged(float s) {
		AudioManager.instance.efxSource.overallVolume = s;
		PlayerPrefs.SetFloat(PrefDef.PREF_F_EFX_VOLUME, s);
	}

	public void BgmChanged(float s) {
		AudioManager.instance.musicSource.overallVolume = s;
		// The music slider sets both music sources together.
		AudioManager.instance.musicSource2.overallVolume = s;
		PlayerPrefs.SetFloat(PrefDef.PREF_F_MUSIC_VOLUME, s);
	}

	public void NarratageChanged(float s) {
		AudioManager.instance.subtitleSource.overallVolume = s;
		PlayerPrefs.SetFloat(PrefDef.PREF_F_NAR_VOLUME, s);

	}

	public void SubtitleChanged(bool b) {
		needSubtitle = b;
		PlayerPrefs.SetInt(PrefDef.PREF_I_NEED_SUBTITLE, b ? 1 : 0);
	}
}
