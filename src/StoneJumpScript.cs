/*
 * Runs a bike ride past three road stones. Start parks the stones and a stele just off the left
 * edge. ShowStele1 slides the stele across and then starts stone 0, and each stone that leaves the
 * screen starts the next until index 3. Every frame the current stone is checked against the
 * bike's hit zone: crossing it while the jump is rising clears the stone, and otherwise the bike
 * crashes. The third stone cannot be jumped and must be knocked out by three taps. After a crash,
 * Restart puts the bike back and reruns the current stone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class StoneJumpScript : MonoBehaviour
{
	public GameObject[] stones;
	public GameObject layerStone;
	public GameObject jumpBtn;
	public GameObject hammer;
	public GameObject stele1;
	public GameObject bike;
	public GameObject hitCheck;
	public GameObject leftWheel;
	public GameObject restartBtn;
	public Sprite[] stoneSprites;
	public GameObject stoneTear;

	public AudioClip hammerKnockClip;
	public AudioClip jumpFailClip;
	public AudioClip jumpClip;
	public AudioClip brokenClip;

	Step step;
	Vector3 playerOriPosi;
	int currentIndex = 0;
	bool inRestartLastPart = false;
	bool inJump = false;
	bool inJumpUp = false;
	bool inFail = false;
	bool knockedOut = false;
	bool everCrossed1 = false;
	int lastOneFailedCount = 0;
	int clickedCount = 0;
	public GameObject promptTouch;

	void Start ()
	{
		InitStonePosi ();
		step = GetComponent<Step> ();
	}

	void InitStonePosi ()
	{
		foreach (GameObject go in stones) {
			PutToLeftEdge (go, layerStone);
		}
		PutToLeftEdge (stele1, layerStone);
	}

	void Update ()
	{
		CheckCollision ();
	}

	void PutToLeftEdge (GameObject go1, GameObject layer)
	{
		RectTransform rect = MiscUtil.GetRectTransform (go1);
		Vector3 pos = rect.localPosition;
		// Places the object's right edge 10 units left of the layer's left edge. For example, a
		// layer xMin of -500 and an object xMax of 50 give x = -560.
		pos.x = MiscUtil.GetRectTransform (layer).rect.xMin - rect.rect.xMax - 10;
		rect.localPosition = pos;
	}

	float getStoneSpeed ()
	{
		float second = 2.5f;
		// The speed lets a stone cross the layer's width in 2.5 s. For example, a width of 1000
		// gives 400 units per second.
		return MiscUtil.GetRectTransform (layerStone).rect.width / second;
	}

	public void BeginStonePart ()
	{
		// Recorded at each stone start that finds the bike on the ground. Restart puts the bike back
		// here.
		if (!inJump)
			playerOriPosi = bike.transform.localPosition;
		int index = currentIndex;

		GameObject go = stones [index];
		RoadStone rs = go.GetComponent<RoadStone> ();
		// The third stone moves 2.5 times slower, crossing in 6.25 s, which leaves time to tap it.
		if (index == 2) {
			rs.speedX = getStoneSpeed () / 2.5f;
		} else {
			rs.speedX = getStoneSpeed ();
		}

		// The touch prompt shows for the third stone after its 3rd, 5th, 7th and later
		// odd-numbered failures.
		if (index == 2 && lastOneFailedCount >= 3 && (lastOneFailedCount - 3) % 2 == 0) {
			MiscUtil.SendFSMEvent (promptTouch, "SHOW");
		}
	}

	public void ShowStele1 ()
	{
		Sequence mySequence = DOTween.Sequence ();
		// The stele slides linearly over 6 s until its left edge reaches the layer's right edge,
		// and only then does the first stone start.
		mySequence.Append (MiscUtil.GetRectTransform (stele1).DOLocalMoveX (MiscUtil.GetRectTransform (layerStone).rect.xMax - MiscUtil.GetRectTransform (stele1).rect.xMin, 6).SetEase (Ease.Linear));
		mySequence.AppendCallback (() => {
			BeginStonePart ();
		});
		mySequence.Play ();
	}

	public void StoneOutOfScreen (RoadStone stone)
	{
		currentIndex = stone.index + 1;
		// Stones are started only for indexes 0 to 2; once the index reaches 3, CheckCollision and
		// BikeCrashed do nothing.
		if (currentIndex < 3) {
			BeginStonePart ();
		}
	}

	public void JumpClicked ()
	{
		// A tap is ignored during a jump or a crash, so jumps never overlap.
		if (inJump || inFail) {
			return;
		}

		inJump = true;
		inJumpUp = true;
		Sequence mySequence = DOTween.Sequence ();
		float t = 0.75f;
		float ratio = 0.6f;
		float t1 = t * ratio;
		float t2 = t - t1;
		// The bike rises 200 units and falls 200 units, 0.75 s each. inJumpUp is true only during
		// the rise, and that is the only window in which a stone counts as cleared.
		mySequence.Append (MiscUtil.GetRectTransform (bike).DOLocalMoveY (200, t).SetRelative ().SetEase (Ease.OutSine));
		mySequence.AppendCallback (() => {
			inJumpUp = false;
		});
		mySequence.Append (MiscUtil.GetRectTransform (bike).DOLocalMoveY (-200, t).SetRelative ().SetEase (Ease.InSine));
		mySequence.AppendCallback (() => {
			inJump = false;
		});
		// Both tweens get ids so BikeCrashed can kill them mid-air.
		mySequence.Play ().SetId ("JumpY");

		int moreRotateZ = 10;
		Sequence seqRt = DOTween.Sequence ();
		seqRt.Append (MiscUtil.GetRectTransform (bike).DOLocalRotate (new Vector3 (0, 0, -moreRotateZ), t).SetEase (Ease.OutSine));
		seqRt.Append (MiscUtil.GetRectTransform (bike).DOLocalRotate (new Vector3 (0, 0, 0), t).SetEase (Ease.InSine));
		seqRt.Play ().SetId ("JumpRt");

		AudioManager.instance.PlayEFX (jumpClip, false);
	}

	void CheckCollision ()
	{
		int index = currentIndex;
		if (index >= 3) {
			return;
		}

		GameObject go = stones [index];
		RoadStone rs = go.GetComponent<RoadStone> ();

		if (rs.passed) {
			return;
		}

		// Compares world x values: the stone's right edge against the hit zone's left edge (rect.x
		// equals xMin). Setting passed makes each stone decide only once per run.
		float stoneMaxX = rs.transform.TransformPoint (new Vector3 (MiscUtil.GetRectTransform (go).rect.xMax, 0, 0)).x;
		float hitCheckMinX = hitCheck.transform.TransformPoint (new Vector3 (MiscUtil.GetRectTransform (hitCheck).rect.x, 0, 0)).x;
		if (stoneMaxX > hitCheckMinX) {
			rs.passed = true;

			if (currentIndex == 2) {
				// The third stone ends the ride only if it was knocked out; otherwise it always
				// crashes the bike, whatever the jump state.
				if (!knockedOut) {
					BikeCrashed ();
					lastOneFailedCount++;
				} else {
					MiscUtil.SendFSMEvent (gameObject, "JUMP_PROCESS_FINISH");
				}
			} else {

				if (inJumpUp) {
					// The first time stone 1 is cleared, the next subtitle clip plays, once only.
					if (!everCrossed1 && index == 1) {
						everCrossed1 = true;
						step.PlayNextSubtitleAudioClip();
					}

				} else {
					BikeCrashed ();
				}
			}
		}
	}

	void BikeCrashed ()
	{
		int index = currentIndex;
		if (index >= 3) {
			return;
		}

		GameObject go = stones [index];
		RoadStone rs = go.GetComponent<RoadStone> ();
		rs.Stop ();

		// inFail blocks jumps and hammer taps until Restart.
		inFail = true;
		DOTween.Kill ("JumpY");
		DOTween.Kill ("JumpRt");
		Vector3 pos = bike.transform.localPosition;
		Vector3 endPos = pos;
		endPos.x -= 800;
		endPos.y = -30;
		float t = 1f;
		Sequence mySequence = DOTween.Sequence ();
		// The bike is thrown 800 units back, landing at y = -30 with a 400-unit arc and a 127.5
		// degree spin over 1 s. The restart button appears only after this finishes.
		mySequence.Append (MiscUtil.GetRectTransform (bike).DOLocalJump (endPos, 400, 1, t).SetEase (Ease.Linear));
		mySequence.Join (bike.transform.DOLocalRotate (new Vector3 (0, 0, 127.5f), t).SetEase (Ease.Linear));
		mySequence.AppendCallback (() => {
			restartBtn.SetActive (true);
		});  
		mySequence.Play ();

		MiscUtil.SendFSMEvent (bike, "CRASHED");
		MiscUtil.SendFSMEvent (leftWheel, "STOP");
		AudioManager.instance.PlayEFX (jumpFailClip, false);
	}

	public void Restart ()
	{
		restartBtn.SetActive (false);
		// Tap progress on the third stone restarts, and further down its sprite goes back to the
		// first stone sprite.
		clickedCount = 0;
		// The bike returns to the position BeginStonePart last recorded while the bike was not
		// jumping.
		bike.transform.localPosition = playerOriPosi;
		bike.transform.localRotation = Quaternion.identity;

		int index = currentIndex;
		if (index >= 3) {
			return;
		}
		if (index == 2) {
			inRestartLastPart = true;
		}

		GameObject go = stones [index];
		RoadStone rs = go.GetComponent<RoadStone> ();
		rs.passed = false;

		PutToLeftEdge (go, layerStone);
		inFail = false;
		inJump = false;	
		inJumpUp = false;
		MiscUtil.SendFSMEvent (leftWheel, "RUN");
		BeginStonePart ();
		MiscUtil.SendFSMEvent (bike, "BEGIN_RIDE");

		GameObject stone3 = stones[2];
		Image im = stone3.GetComponent<Image>();
		im.sprite = stoneSprites[0];
	}

	public void Stone3Clicked(){
		if (inFail) {
			return;
		}
		clickedCount++;
		GameObject stone3 = stones[2];
		Image im = stone3.GetComponent<Image>();
		// Taps 1 and 2 swap to stoneSprites[1] and [2]. Tap 3 makes the stone invisible, marks it
		// knocked out and starts the tear effect. Every tap, including those after the third,
		// swings the hammer.
		if (clickedCount <= 2) {
			im.sprite = stoneSprites[clickedCount];
			AudioManager.instance.PlayEFX(hammerKnockClip, true);
		} else if (clickedCount == 3) {
			Color c = im.color;
			c.a = 0;
			im.color = c;
			knockedOut = true;
			stoneTear.SetActive(true);
			MiscUtil.SendFSMEvent(stoneTear, "BEGIN_TEAR");
			AudioManager.instance.PlayEFX(brokenClip, true);
		}
		hammer.SetActive (true);
		MiscUtil.SendFSMEvent (hammer, "KNOCK");
	}
}
