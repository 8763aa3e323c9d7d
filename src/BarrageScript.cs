/*
 * Spawns scrolling bullet-comment texts on up to three horizontal lanes, lets the player halt one
 * by clicking it and remove it with a block button, and reports completion once all eight texts
 * have been blocked. Lanes are freed by BulletText callbacks: BulletShowEnd fires when a text has
 * scrolled far enough left, and BulletOut fires when it leaves the area. After showNext3 enables
 * generation, Update keeps filling the first free lane. removedIndex and inShowIndex together
 * decide which text id comes next. ButtonClicked retires an id permanently, while BulletOut
 * returns it to the pool.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BarrageScript : MonoBehaviour {

	const int maxCount = 8;

	const int orbitCount = 3;

	public GameObject bulletTextPrefab;
	public GameObject[] orbits;
	public GameObject bulletLayer;
	public GameObject blockBtn;

	public AudioClip bulletClickedClip;

	/// <summary>
	/// One flag per lane; true means the lane can take a new text. Its length has to match
	/// orbitCount.
	/// </summary>
	bool[] orbitOK = {true,true,true};

	/// <summary>
	/// removedIndex holds ids the player has blocked and inShowIndex holds ids currently on screen;
	/// an id in neither list is available to spawn.
	/// </summary>
	List<int> removedIndex = new List<int>(); 
	List<int> inShowIndex = new List<int>();

	bool needGenerateBulletText;

	/// <summary>
	/// Starting point of GetNextIndex's search. It is not changed in this class, so the lowest free
	/// id is picked.
	/// </summary>
	int index = 0;

	public GameObject stele2;

	/// <summary>
	/// The text currently halted under the block button, or null when nothing is halted.
	/// </summary>
	BulletText curStoppedButtletText;

	int bulletClickedCount = 0;

	void Start () {
		MiscUtil.PutToLeftEdge(stele2,gameObject);
	}

	void Update () {
		if (needGenerateBulletText) {
			CheckCanGenerateBulletText();
		}
	}

	public void ShowFirstBarrage() {
		GenerateBulletTextAtOrbit(0);
	}

	public void ShowOtherBarrage() {
		StartCoroutine(showNext3());
	}

	/// <summary>
	/// Spawns three texts one second apart, then a second later hands over to Update's per-frame
	/// check.
	/// </summary>
	IEnumerator showNext3() {
		yield return new WaitForSeconds(1f);
		CheckCanGenerateBulletText();
		yield return new WaitForSeconds(1f);
		CheckCanGenerateBulletText();
		yield return new WaitForSeconds(1f);
		CheckCanGenerateBulletText();
		yield return new WaitForSeconds(1f);
		needGenerateBulletText = true;
	}

	/// <summary>
	/// Only the lowest-numbered free lane is filled per call, so at most one text spawns per frame.
	/// </summary>
	void CheckCanGenerateBulletText() {
		for (int i = 0; i < orbitCount; i++) {
			if (orbitOK[i]) {
				GenerateBulletTextAtOrbit(i);
				return;
			}

		}
	}

	void GenerateBulletTextAtOrbit(int orbitIndex) {
		// Completion is detected on the next spawn attempt after the eighth block, not in
		// ButtonClicked. Setting needGenerateBulletText to false stops further attempts.
		if (removedIndex.Count == maxCount) {
			needGenerateBulletText = false;
			Step step = GetComponent<Step>();
			step.FinishedSubtitleScriptAtIndex(5);
			return ;
		}
		int nextIndex = GetNextIndex();
		// -1 means every remaining id is either blocked or already on screen. The lane stays free
		// and is retried on the next frame.
		if (nextIndex < 0) {
			return ;
		}
		GameObject go = (GameObject)Instantiate(bulletTextPrefab,orbits[orbitIndex].transform.position,Quaternion.identity);
		go.transform.parent = bulletLayer.transform;
		go.transform.localScale = Vector3.one;
		BulletText bt = go.GetComponent<BulletText>();
		bt.barrage = gameObject;
		bt.barrageScript = this;
		bt.orbitIndex = orbitIndex;
		bt.GetComponent<SpeedObject>().speedX = -250;
		bt.index = nextIndex;

		// Ids run 0..7 but string ids are 1-based, so id 2 loads CHAPTER_3_2_BARRAGE_3.
		bt.GetComponent<LocalizeText>().stringID = "CHAPTER_3_2_BARRAGE_" + (nextIndex+1);
		bt.GetComponent<LocalizeText>().UpdateLocalize();

		// The lane stays busy until BulletShowEnd or a block frees it.
		orbitOK[orbitIndex] = false; 

		inShowIndex.Add(nextIndex);
	}

	public int GetNextIndex() {
		int ret = -1;
		// Checks maxCount ids starting at index, wrapping with modulo. Example: with 0 and 1
		// blocked and 2 on screen, it returns 3.
		for (int i = index; i < maxCount + index; i++) {
			int iMod = i % maxCount;

			bool exist = removedIndex.Exists(s=>(s == iMod));
			bool inShow = inShowIndex.Exists(s=>(s == iMod));

			if (!exist && !inShow) {
				return iMod;
			}
		}

		return ret;
	}
		


	public void BulletOut (BulletText bt) {
		// The id goes back into the pool so the same text can scroll by again; only blocked ids
		// are retired.
		inShowIndex.Remove (bt.index);
		Object.Destroy(bt.gameObject);
	}

	public void BulletShowEnd(BulletText bt) {
		orbitOK[bt.orbitIndex] = true;
	}

	public void BulletClicked(BulletText bt,Vector3 posi) {

		// Only one text can be halted at a time, so clicking a new one resumes the previous one.
		if (curStoppedButtletText != null) {
			curStoppedButtletText.GetComponent<SpeedObject>().Restart();
		}

		bulletClickedCount++;

		AudioManager.instance.PlayEFX(bulletClickedClip,true);

		// xInter is the click's distance from the barrage's right edge in the barrage's local
		// space. Under 400, the pivot moves to the top-right so the button extends leftward.
		Vector3 posiInBarrage = MiscUtil.GetRectTransform(gameObject).InverseTransformPoint(posi);
		float xInter = MiscUtil.GetRectTransform(gameObject).rect.xMax - posiInBarrage.x;

		if (xInter < 400) {
			MiscUtil.GetRectTransform(blockBtn).pivot = new Vector2(1,1);
		} else {
			MiscUtil.GetRectTransform(blockBtn).pivot = new Vector2(0,1);
		}

		LocalizeButton lb = blockBtn.GetComponent<LocalizeButton>();
		// The first four clicks show BLOCK; from the fifth click on, the other label is shown.
		if (bulletClickedCount <= 4) {
			lb.stringID = "BLOCK";
		} else {
			lb.stringID = "BLOACK_AND_REPORT";
		}
		lb.DoLocalize();

		blockBtn.transform.position = posi;
		bt.GetComponent<SpeedObject>().Stop();
		blockBtn.SetActive(true);

		curStoppedButtletText = bt;
	}

	public void ButtonClicked() {
		// A text blocked before it freed its lane would otherwise keep the lane occupied forever.
		// If BulletShowEnd already ran, the lane is already free.
		if (!curStoppedButtletText.everShowEnd) {
			orbitOK[curStoppedButtletText.orbitIndex] = true;
		}
		AudioManager.instance.PlayEFX("MouseClick",false);

		blockBtn.SetActive(false);

		// Retiring the id here is what counts toward maxCount for completion.
		removedIndex.Add(curStoppedButtletText.index);
		inShowIndex.Remove(curStoppedButtletText.index);

		Destroy(curStoppedButtletText.gameObject);
	}

	public void BackgroundClicked () {

		if (curStoppedButtletText != null) {
			curStoppedButtletText.GetComponent<SpeedObject>().Restart();
		}


		blockBtn.SetActive(false);
		curStoppedButtletText = null;
	}


}
