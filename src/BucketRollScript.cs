/*
 * Turns taps on a row of buckets into progress on a counter held by the chapter manager. Each
 * bucket forwards its click here, and every tap raises the counter. The tapped bucket's sprite is
 * swapped, with a short player wave animation unless it is the head bucket. The progress bar and
 * percentage are then redrawn and a floating "+n%" label is spawned. Start seeds the counter at 5
 * and stretches the bucket row to this object's width; the sixth tap arms a delayed prompt and the
 * seventh hides the pointing finger.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class BucketRollScript : MonoBehaviour
{
	public Chapter3_3Manager chapterManager;
	public GameObject heartCleanPerText;
	public GameObject shadowMask;
	public GameObject shadowInner;
	public GameObject headFrame;
	public GameObject bucketLayer;
	public GameObject[] buckets;
	public GameObject player;
	public Sprite playerWave1;
	public Sprite playerWave2;
	public Sprite bucketScrolled;
	public GameObject addLabelPrefab;
	public GameObject bucketInHead;
	public AudioClip gainClip;
	public GameObject promptFinger;
	public GameObject promptBtn;

	int bucketClickedCount = 0;
	private int MAX_BUCKET_COUNT = 6;

	void Start ()
	{
		// Progress starts at 5, so the bar is drawn partly filled before any bucket is tapped;
		// each tap then adds one.
		chapterManager.effectedCount = 5;
		AdjustScaleX ();
		UpdateHeadFrame ();
	}

	void AdjustScaleX ()
	{
		float width = MiscUtil.GetRectTransform (this).rect.width;
		GameObject firstBucket = buckets [0];
		GameObject lastBucket = buckets [buckets.Length - 1];
		// Span from the first bucket's left edge to the last bucket's right edge, in the layer's
		// local units. For example, a width of 900 and a span of 1200 give an x scale of 0.75, so
		// the row fits the width exactly.
		float totalWidth = lastBucket.transform.localPosition.x + MiscUtil.GetRectTransform (lastBucket).rect.xMax
		                        - firstBucket.transform.localPosition.x - MiscUtil.GetRectTransform (firstBucket).rect.xMin;
		float ratio = width / totalWidth;
		Vector3 pos = bucketLayer.transform.localScale;
		pos.x = ratio;
		bucketLayer.transform.localScale = pos;
	}
		
	void Update ()
	{
	}

	public void BucketClicked(GameObject bucket){
		bucketClickedCount++;
		chapterManager.effectedCount++;
		// The head bucket only swaps its sprite; every other bucket also plays the player wave
		// animation at its position.
		if (bucket != bucketInHead) {
			ShowPlayerAnimation (bucket);
		} else {
			Image im = bucket.GetComponent<Image> ();
			im.sprite = bucketScrolled;
		}
		UpdateHeadFrame ();
		GenerateAddLabel ();

		// The sixth tap starts the prompt timer. A seventh tap hides the finger, and if the count
		// is exactly seven when the timer ends, the button is not shown.
		if (bucketClickedCount == MAX_BUCKET_COUNT) {
			CheckIfNeedShowPrompt ();
		} else if (bucketClickedCount == MAX_BUCKET_COUNT + 1) {
			promptFinger.SetActive (false);
		}
	}

	void CheckIfNeedShowPrompt(){
		// The prompt button appears unless the tap count is exactly seven when the delayed
		// callback runs.
		StartCoroutine (MiscUtil.DelaySeconds (10, () => {
			if (bucketClickedCount != MAX_BUCKET_COUNT + 1) {
				promptBtn.SetActive (true);
			}
		}));
	}

	void ShowPlayerAnimation(GameObject bucket){
		player.SetActive (true);
		Image im = player.GetComponent<Image> ();
		im.sprite = playerWave1;
		im.SetNativeSize ();

		Transform imgTf = bucket.transform.GetChild (0);
		// The pivot is set before the position, so the point of the sprite picked by this pivot
		// lands on the bucket's first child.
		MiscUtil.GetRectTransform (im).pivot = new Vector2(0.89f, 0.68f);
		im.transform.position = imgTf.transform.position;
		float during = 0.25f;
		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (during);
		// After 0.25 s the player switches to the second wave frame and the bucket shows its
		// scrolled sprite.
		seq.AppendCallback (() => {
			Image im1 = player.GetComponent<Image> ();
			im1.sprite = playerWave2;
			im1.SetNativeSize ();
			Image im2 = bucket.GetComponent<Image> ();
			im2.sprite = bucketScrolled;

		});
		seq.Play ();
	}

	void UpdateHeadFrame ()
	{

		float width = MiscUtil.GetRectTransform (shadowInner).rect.width;
		Vector2 size = MiscUtil.GetRectTransform (shadowMask).sizeDelta;
		// Bar width scales with progress. For example, an inner width of 400 with effectedCount 6
		// and MAX_EFFECT_COUNT 10 gives 240. ALL_CLICKED fires once progress equals the manager's
		// maximum.
		size.x = width * chapterManager.effectedCount / chapterManager.MAX_EFFECT_COUNT;
		MiscUtil.GetRectTransform (shadowMask).sizeDelta = size;

		Text text = heartCleanPerText.GetComponent<Text> ();

		text.text = string.Format ("{0} %", chapterManager.GetCurPer ());

		if (chapterManager.effectedCount == chapterManager.MAX_EFFECT_COUNT) {
			MiscUtil.SendFSMEvent (gameObject, "ALL_CLICKED");
		}
	}

	void GenerateAddLabel ()
	{
		GameObject obj = GameObject.Instantiate (addLabelPrefab) as GameObject;
		obj.transform.parent = headFrame.transform;
		obj.transform.localScale = Vector3.one;
		Text text = obj.GetComponent<Text> ();
		// Shows the gain from the latest step: the current percentage minus the percentage for one
		// fewer effect.
		text.text = string.Format ("+ {0}%", chapterManager.GetCurPer () - chapterManager.GetPerByCount (chapterManager.effectedCount - 1));
		AudioManager.instance.PlayEFX (gainClip, false);
	}

	public void WeightClicked(bool yes){
		// Saves the choice in PlayerPrefs as 1 for yes or 0 for no.
		PlayerPrefs.SetInt (PrefDef.PREF_I_PLAYER_CHOSSED_HYPOCRITICAL_YES, yes?1 : 0);
	}


}
