/*
 * Runs the title screen. On start it applies the color theme and font, fades in the wind music and
 * sets the save buttons from the saves that exist. Every way into the game goes through
 * BeforeLoadLevelAction, which fades the music and screen out before choosing a save slot and
 * loading its level. SaveItem children call back here for selecting, loading, starting new games
 * and deleting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Home : MonoBehaviour {
	public static bool isWhiteTheme = false;

	/* 中间按钮 */ 
	public GameObject title;

	public GameObject btnStart;
	public GameObject startupRoot;
	public Font fontChinese;
	public Font fontDefault;
	public Camera mainCamera;
	public SaveItem[] saveItems;
	public GameObject overlay;
	public GameObject overlay2;
	public GameObject overlayStatic;
	public Button btnOtherSave;
	public Button btnContinue;
	public GameObject demoText;

	/// <summary>
	/// Kept so that BeforeLoadLevelAction can stop the fade-in before fading the music out.
	/// </summary>
	Tweener bgmInFade;

	void Awake() {
		LocalizeManger.instance.CheckIfNeedRefreshRes();
	}

	// Use this for initialization
	void Start() {
		InitColorTheme();
		InitFont();
		PlayBGM();
		BindSaveItems();
		CheckHaveAnySave();
		InitDemoText();
	}

	void InitDemoText() {
		demoText.SetActive(ConfigManager.isDemoMode);
	}

	// Update is called once per frame
	void Update() {
	}

	void BindSaveItems() {
		foreach (var item in saveItems) {
			item.home = this;
		}
	}

	public void CheckHaveAnySave() {
		var haveAnySave = SaveManager.HaveAnySaves();
		if (haveAnySave) { // 有存档
			btnOtherSave.interactable = true;
			// With saves, the main button reads Continue; with none, it reads New Game and the
			// other-saves button is disabled and dimmed to 0.2 alpha.
			var l = btnContinue.GetComponent<LocalizeButton>();
			l.stringID = "HOME_CONTINUE";
			l.DoLocalize();
		} else { // 无存档
			btnOtherSave.interactable = false;
			var col = btnOtherSave.GetComponent<Text>().color;
			col.a = 0.2f;
			btnOtherSave.GetComponent<Text>().color = col;
			var l = btnContinue.GetComponent<LocalizeButton>();
			l.stringID = "HOME_NEW_GAME";
			l.DoLocalize();
		}

	}

	void InitColorTheme() {
		var col = isWhiteTheme ? Color.black : Color.white;
		var qq = startupRoot.GetComponentsInChildren<Text>(true);
		foreach (var q in qq) {
			var h = q.GetComponent<MyTag>();
			// Texts tagged 10 or 20 keep their color; all other texts and the save frames take the
			// color opposite the background.
			if (h && (h.intTag == 10 || h.intTag == 20)) { // 只染"点击按钮开始"，版本号字体不染色
				continue;
			}
			q.color = col;
		}
		foreach (var saveItem in saveItems) { // 染色存档框
			saveItem.aimFrame.GetComponent<Image>().color = col;
		}

		var bgCol = isWhiteTheme ? Color.white : Color.black;
		// 场景背景变白
		mainCamera.backgroundColor = bgCol;
		// 渐变层变白
		overlay.GetComponent<Image>().color = bgCol;
		// 渐变层2变白
		overlay2.GetComponent<Image>().color = bgCol;
		// 整体渐变layer		
		var sCol = bgCol;
		// Starts fully transparent so that BeforeLoadLevelAction can fade it in as the cover
		// before loading.
		sCol.a = 0;
		overlayStatic.GetComponent<Image>().color = sCol;

		// The flag flips each time this runs, so after a Home start it names the theme the next
		// Home start will use; SuspendLayer reads it for its transition color.
		isWhiteTheme = !isWhiteTheme; // 颜色开关
	}

	void InitFont() {
		var font = LocalizeManger.IsWideChineseArea() ? this.fontChinese : this.fontDefault;
		var qq = startupRoot.GetComponentsInChildren<Text>(true);
		foreach (var q in qq) {
			var h = q.GetComponent<MyTag>();
			// Texts tagged 20 keep their font; this runs again whenever the language changes.
			if (h && h.intTag == 20) {
				continue;
			}
			q.font = font;
		}
	}

	void PlayBGM() {
		AudioManager.instance.musicSource2.loop = true;
		AudioManager.instance.musicSource2.Play("Wind");
		AudioManager.instance.musicSource2.volume = 0;
		bgmInFade = AudioManager.instance.musicSource2.DOFade(0.5f, 10);
	}

	/* 应对save item被点击 */
	public void SaveItemClicked(int index) {
		for (var i = 0; i < this.saveItems.Length; i++) {
			var saveItem = this.saveItems[i];
			if (i == index) {
				saveItem.RefreshState(true);
			} else {
				saveItem.RefreshState(false);
			}
		}
	}

	public void ContinueClicked() {
		// 如果有存档则接续最近存档，如果没有存档，为新游戏分配一个默认存档
		BeforeLoadLevelAction(() => {
			var haveAnySave = SaveManager.HaveAnySaves();
			// With no saves at all, a new game takes slot 0 and records its starting progress
			// before loading.
			if (haveAnySave) {
				SaveManager.LoadLevelBySave();
			} else { // 为新游戏分配一个默认存档
				SaveManager.SetCurrrentSaveIndex(0);
				SaveManager.SaveProcess(0);
				SaveManager.LoadLevelBySave();
			}
		});
	}

	public void LoadSaveClicked(int index) {
		BeforeLoadLevelAction(() => {
			SaveManager.SetCurrrentSaveIndex(index);
			SaveManager.LoadLevelBySave();
		});
	}

	public void NewSaveClicked(int index) {
		BeforeLoadLevelAction(() => {
			SaveManager.SetCurrrentSaveIndex(index);
			SaveManager.SaveProcess(0, true);
			SaveManager.LoadLevelBySave();
		});
	}

	public void TestClicked() {
		BeforeLoadLevelAction(() => {
			SceneManager.LoadScene("LoaderTest");
		});
	}

	void BeforeLoadLevelAction(System.Action ac) {
		// Kill(false) stops the fade-in where it is before the 1.5 second fade-out; raycasts are
		// turned off so a second click cannot start another load, and the action runs once the
		// cover has faded in over 2.5 seconds.
		bgmInFade.Kill(false);
		AudioManager.instance.musicSource2.DOFade(0, 1.5f);
		// 遮罩后加载
		startupRoot.GetComponent<CanvasGroup>().blocksRaycasts = false;
		var seq = DOTween.Sequence();
		seq.Append(overlayStatic.GetComponent<Image>().DOFade(1, 2.5f));
		seq.AppendCallback(() => {
			ac();
		});
		seq.Play();
	}

	public void RefreshSaveItemsState() {
		for (var i = 0; i < this.saveItems.Length; i++) {
			var saveItem = this.saveItems[i];
			if (SaveManager.GetCurrrentSaveIndex() == i) {
				saveItem.RefreshState(true);
			} else {
				saveItem.RefreshState(false);
			}
		}
	}

	public void OneSaveDeleted() {
		// After a deletion, the current slot becomes the lowest slot that still holds a save, or 0
		// if none does.
		if (!SaveManager.HaveAnySaves()) {
			SaveManager.SetCurrrentSaveIndex(0);
		} else {
			for (var i = 0; i < this.saveItems.Length; i++) {
				if (SaveManager.HaveSave(i)) {
					SaveManager.SetCurrrentSaveIndex(i);
					break;
				}
			}
		}
	}

	public void LangChanged() {
		var qq = startupRoot.GetComponentsInChildren<LocalizeText>(true);
		foreach (var q in qq) {
			q.UpdateLocalize();
		}

		var ww = startupRoot.GetComponentsInChildren<LocalizeButton>(true);
		foreach (var w in ww) {
			w.DoLocalize();
		}

		InitFont();
	}
}
