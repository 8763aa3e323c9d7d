/*
 * One save slot on the home screen: it redraws its buttons, title and last-played time from the
 * save manager, and forwards load, new and delete actions to its Home.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveItem : MonoBehaviour {
	public int index;
	public GameObject avatar;
	public Text title;
	public GameObject btnLoad;
	public GameObject btnDelete;
	public GameObject btnNew;
	public GameObject confirmRoot;
	public GameObject aimFrame;
	public Home home;
	public Text lastTime;

	// Use this for initialization
	void Start() {
		InitGUI();
	}

	void InitGUI() {
		if (SaveManager.GetCurrrentSaveIndex() == this.index) {
			this.RefreshState(true);
		} else {
			RefreshState(false);
		}
	}

	/* 刷新状态
	 * @param seleted 本存储槽位是否被选中
	 * */
	public void RefreshState(bool seleted) {
		// Load and delete show only when the slot is selected and holds a save, and New only when
		// it is selected and empty; the confirm panel is closed again on every refresh.
		this.aimFrame.SetActive(seleted);
		var haveSave = SaveManager.HaveSave(this.index);
		this.btnLoad.SetActive(seleted && haveSave);
		this.btnDelete.SetActive(seleted && haveSave);
		MiscUtil.ShowUI(btnDelete, true);
		this.btnNew.SetActive(seleted && !haveSave);
		if (haveSave) {
			var str = LocalizeManger.GetString("HOME_SAVES_TITLE");
			// Slot numbers are shown one-based, so index 0 reads as slot 1.
			this.title.text = string.Format(str, this.index + 1);
			this.avatar.SetActive(true);
			lastTime.gameObject.SetActive(true);
		} else {
			this.title.text = LocalizeManger.GetString("HOME_SAVES_EMPTY");
			this.avatar.SetActive(false);
			lastTime.gameObject.SetActive(false);
		}
		confirmRoot.SetActive(false);
		MiscUtil.ShowUI(confirmRoot, false);

		lastTime.text = SaveManager.GetLastTimeForSaveIndex(this.index);
	}

	// Update is called once per frame
	void Update() {
	}

	public void ConfirmDelete() {
		SaveManager.DeleteSave(this.index);
		// The slot stays selected and now shows as empty; then Home picks a new current slot.
		RefreshState(true);
		home.OneSaveDeleted();
	}

	public void LoadSaveClicked() {
		home.LoadSaveClicked(this.index);
	}

	public void NewSaveClicked() {
		home.NewSaveClicked(this.index);
	}
}
