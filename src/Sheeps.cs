/*
 * Runs a count-the-sheep quiz over three rounds, tracked by showSheepIndex. ShowSheeps picks a
 * true count a little below the round's target, writes three answer labels, and spawns the sheep
 * at that round's anchors. Update then slides sheepLayer right until the leftmost sheep passes
 * rightEdge, then sends SHEEP_PASSED and destroys the sheep. ButtonClicked compares the clicked
 * label with the number of sheep spawned. A right answer sends RIGHT_ANSWER and moves to the next
 * round. In the last round, each wrong button is hidden, and three misses send GIVE_UP.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Sheeps : MonoBehaviour
{
	public float sheepMvDt;
	GameObject lastSheep;
	float mvSpeed;
	bool needMvSheeps = false;
	public GameObject answerText1;
	public GameObject answerText2;
	public GameObject answerText3;
	public GameObject questionText;
	public GameObject sheepLayer;
	public GameObject[] anchors1;
	public GameObject[] anchors2;
	public GameObject[] anchors3;

	public GameObject sheepPrefab;
	public GameObject rightEdge;
	public GameObject leftEdge;
	public GameObject qAndA;
	public GameObject errorMark;
	public GameObject rightMark;
	/// <summary>
	/// The round number. It grows only on a right answer, and it selects the target, the anchors,
	/// the label pattern and the speed.
	/// </summary>
	int showSheepIndex = 0;

	int countLastRoundBtnClicedCount = 0;
	List<GameObject> sheepList = new List<GameObject> ();

	public AudioClip errorClip;
	/// <summary>
	/// Holds the last offset so a repeat of the same round gets a different count; it is reset to
	/// -1 after a right answer.
	/// </summary>
	int lastRandom = -1;


	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		RefreshFixedRotate ();
		MoveSheepInUpdate ();
	}

	/// <summary>
	/// 保持一些层的朝向是正方向，要不总是跟着场景旋转；
	/// </summary>
	void RefreshFixedRotate ()
	{
		answerText1.transform.rotation = Quaternion.Euler (0, 0, 0);
		answerText2.transform.rotation = Quaternion.Euler (0, 0, 0);
		answerText3.transform.rotation = Quaternion.Euler (0, 0, 0);
		questionText.transform.rotation = Quaternion.Euler (0, 0, 0);
	}

	void MoveSheepInUpdate ()
	{
		if (!needMvSheeps) {
			return;
		}
		// mvSpeed is in local units per second, so the layer crosses in sheepMvDt seconds at any
		// frame rate.
		float dt = Time.deltaTime * mvSpeed;
		Vector3 pos = sheepLayer.transform.localPosition;
		pos.x += dt;
		sheepLayer.transform.localPosition = pos;
		//方法2，基于该物体的矩阵来计算；
		Vector3 worldPos = lastSheep.transform.TransformPoint (new Vector3(MiscUtil.GetRectTransform(lastSheep).rect.xMin,0,0));

		if (worldPos.x > rightEdge.transform.position.x) {
			needMvSheeps = false;
			MiscUtil.SendFSMEvent (gameObject, "SHEEP_PASSED");
			DestroysAllSheeps ();
		}
	}

	void DestroysAllSheeps () {
		foreach (GameObject sheep in sheepList) {
			Destroy (sheep);
		}
	}

	void CalcMvSpeed ()
	{
		float verticalWidth = MiscUtil.GetRectTransform(gameObject).rect.size.x;
		foreach (GameObject sheep in sheepList) {
			// A lastSheep destroyed in an earlier pass compares equal to null under Unity's
			// overloaded equality, so it is replaced by the sheep with the smallest world x.
			if (lastSheep == null || sheep.transform.position.x < lastSheep.transform.position.x) {
				lastSheep = sheep;
			}
		}
		// For example, a width of 1200 and the leftmost sheep at -300 give 1500; over the forced 6
		// s of round 2 that is 250 units per second.
		float distanceToPass = verticalWidth - lastSheep.transform.localPosition.x;
		if (showSheepIndex == 2) {
			sheepMvDt = 6;
		}
		mvSpeed = distanceToPass / sheepMvDt;

	}

	public void ShowSheeps ()
	{
		int result = 5;
		if (showSheepIndex == 0) {
			result = 5;
		} else if (showSheepIndex == 1) {
			result = 11;
		} else if (showSheepIndex == 2) {
			result = 50;
		}

		int random = 0;
		do {
			// Random.Range with int bounds excludes the max, so the offset is 0, 1 or 2, redrawn
			// until it differs from the last one.
			random = Random.Range (0, 3);
		} while(random == lastRandom);
		lastRandom = random;
		// Example for round 1: a target of 11 and an offset of 2 give 9 sheep, and the labels 11,
		// 10 and 9 include the count.
		int count = result - random;

		if (showSheepIndex <= 1) {
			answerText1.GetComponent<UnityEngine.UI.Text> ().text = result + "";
			answerText2.GetComponent<UnityEngine.UI.Text> ().text = (result - 1) + "";
			answerText3.GetComponent<UnityEngine.UI.Text> ().text = (result - 2) + "";
		} else {
			// In the last round the labels are 57, 46 and 42 while the count is 48 to 50, so no
			// label matches and every click counts as wrong.
			answerText1.GetComponent<UnityEngine.UI.Text> ().text = (result + 7) + "";
			answerText2.GetComponent<UnityEngine.UI.Text> ().text = (result - 4) + "";
			answerText3.GetComponent<UnityEngine.UI.Text> ().text = (result - 8) + "";
		}
		ShowSheepsWithCount (count);

	}


	void ShowSheepsWithCount (int count)
	{
		GameObject[] anchors = anchors1;
		if (showSheepIndex == 0) {
			anchors = anchors1;
		} else if (showSheepIndex == 1) {
			anchors = anchors2;
		} else if (showSheepIndex == 2) {
			anchors = anchors3;
		}

		sheepList.Clear ();
		for (int i = 0; i < count; i++) {
			GameObject sheep = GameObject.Instantiate (sheepPrefab, sheepLayer.transform) as GameObject;
			sheep.transform.localRotation = Quaternion.Euler (0, 0, 0);
			sheep.transform.localScale = anchors [0].transform.localScale;
			if (showSheepIndex <= 1) {
				// Rounds 0 and 1 stop at the anchor count, and ButtonClicked checks against the
				// number of sheep actually spawned.
				if (i >= anchors.Length) {
					break;
				}
				sheep.transform.position = anchors [i].transform.position;
			} else {
				//暂且支持50只；进行位置偏移；
				int pre = i / anchors.Length;
				int post = i % anchors.Length;
				Vector3 posi = anchors [post].transform.position;
				posi.x -= (anchors [0].transform.position.x - anchors [anchors.Length - 1].transform.position.x)*2 * pre;
				sheep.transform.position = posi;
			}

			sheepList.Add (sheep);

		}
		// The sheep are laid out first and then the whole layer is moved to leftEdge, so the
		// crossing always starts from the same place.
		sheepLayer.transform.position = leftEdge.transform.position;
		CalcMvSpeed ();
		needMvSheeps = true;

	}

	public void ButtonClicked (GameObject btn)
	{
		int result = int.Parse (btn.GetComponentInChildren<UnityEngine.UI.Text> ().text);
		int sheepCount = sheepList.Count;
		// After a click, rounds 0 and 1 lock all buttons; the last round leaves the others
		// clickable.
		if (showSheepIndex != 2) {
			qAndA.GetComponent<CanvasGroup> ().interactable = false;
		}
		if (result == sheepCount) {
			lastRandom = -1;
			showSheepIndex++;
			MiscUtil.SendFSMEvent (gameObject, "RIGHT_ANSWER");
			MiscUtil.SendFSMEvent (rightMark, "SHAKE");
			rightMark.transform.position = btn.transform.position;
			// The mark sits 40 right of and 40 below the clicked button.
			Vector3 pos = rightMark.transform.localPosition;
			pos.x += 40;
			pos.y -= 40;
			rightMark.transform.localPosition = pos;
		} else {
			MiscUtil.SendFSMEvent (errorMark, "SHAKE");
			errorMark.transform.position = btn.transform.position;
			Vector3 pos = errorMark.transform.localPosition;
			pos.x += 40;
			pos.y -= 40;
			errorMark.transform.localPosition = pos;
			if (showSheepIndex == 2) {
				CanvasGroup grp = btn.transform.parent.GetComponent<CanvasGroup> ();
				grp.interactable = false;
				grp.DOFade (0, 1);

				// This counter is never reset; the third miss, when all three buttons are gone,
				// gives up.
				countLastRoundBtnClicedCount++;
				if (countLastRoundBtnClicedCount == 3) {
					MiscUtil.SendFSMEvent (gameObject, "GIVE_UP");
				}
			} else {
				MiscUtil.SendFSMEvent (gameObject, "WRONG_ANSWER");
			}

		}

	}

}
