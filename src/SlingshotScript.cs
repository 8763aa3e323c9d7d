/*
 * Runs a slingshot game with two targets, left first. SlingShotDragScript calls LaunchStone, which
 * decides at launch whether the angle falls within the current aim frame, then spawns a stone with
 * a fixed-speed velocity. Update then watches that stone every frame. A hit ends in WinShoot,
 * which sends LEFT_HURT or RIGHT_HURT to the FSM. A miss is destroyed once it leaves the stone
 * layer, and RestartShoot re-enables dragging. LeftHurtEnded switches both scripts to the right
 * side. curStone holds the single stone being tracked.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DG.Tweening;
using UnityEngine.UI;

public class SlingshotScript : MonoBehaviour {

	public GameObject stonePrefab;
	public GameObject stoneLayer;
	public GameObject player;
	public Sprite defaultPlayerSprite;
	public Sprite slingPlayerSprite;
	public GameObject leftOutsider;
	public GameObject rightOutsider;
	public GameObject leftEye;
	public GameObject rightEye;
	public GameObject leftAimFrame;
	public GameObject rightAimFrame;
	public Sprite defaultOutsiderEye;
	public Sprite cuteOutsiderEye;
	public Sprite deadOutsiderEye;
	public GameObject rotAnchor;
	public SlingShotDragScript dragScrit;
	public AudioClip shitFlyClip;

	private GameObject curStone;
	private bool canHit;
	private bool everLauched;
	private float stoneSpeed = 500;
	public bool toLeft = true;

	// Use this for initialization
	void Start () {
		// needShowTextBox is true only where LocalizeManger reports a wide Chinese area. turnDt is
		// a quarter of the fourth subtitle clip, for example 2 s for an 8 s clip.
		bool needShowTextBox = false;
		if (LocalizeManger.IsWideChineseArea ()) 
			needShowTextBox=true;
		Fsm fsm = MiscUtil.GetFSMByName(gameObject, "FSM 1").Fsm;
		fsm.GetFsmBool ("needShowTextBox").Value = needShowTextBox;
		fsm.GetFsmFloat ("turnDt").Value = gameObject.GetComponent<Step>().subtitleAudioClips[3].length/4;
	}
	
	// Update is called once per frame
	void Update () {
		// Polls the flying stone each frame and returns at once while none is tracked.
		RefreshStoneState();
	}

	/// <summary>
	/// Takes two diagonal world corners of the current aim frame and measures the angle of the
	/// vector from each corner to rotAnchor. It accepts deg if it lies between those two angles,
	/// inclusive. Because the vectors point away from the frame, the angles face the same way as
	/// the player's pull. Example: corner angles 20 and 35 accept 30 but reject 40.
	/// </summary>
	private bool CanHit(float deg)
	{
		bool bRet = false;
		Vector3 lowPoint=Vector3.zero,highPoint=Vector3.zero;

		if (toLeft) 
		{
			// The two sides use different diagonals. The left takes the local top-right and
			// bottom-left corners; the right takes the top-left and bottom-right.
			Rect rect = MiscUtil.GetRectTransform (leftAimFrame).rect;
			Vector3 lt = new Vector3 (rect.xMax, rect.yMax, 0);
			Vector3 rb = new Vector3 (rect.xMin, rect.yMin, 0);

			Vector3 ltWorld = MiscUtil.GetRectTransform (leftAimFrame).TransformPoint (lt);
			Vector3 rbWorld = MiscUtil.GetRectTransform (leftAimFrame).TransformPoint (rb);

			lowPoint = ltWorld;
			highPoint = rbWorld;

		} else 
		{
			Rect rect = MiscUtil.GetRectTransform (rightAimFrame).rect;
			Vector3 lt = new Vector3 (rect.xMin, rect.yMax, 0);
			Vector3 rb = new Vector3 (rect.xMax, rect.yMin, 0);

			Vector3 ltWorld = MiscUtil.GetRectTransform (rightAimFrame).TransformPoint (lt);
			Vector3 rbWorld = MiscUtil.GetRectTransform (rightAimFrame).TransformPoint (rb);

			lowPoint = ltWorld;
			highPoint = rbWorld;

		}

		
		Vector3 myPos = rotAnchor.transform.position;
		float lowVDist = myPos.y-lowPoint.y;
		float lowHDist = myPos.x-lowPoint.x;
		float highVDist = myPos.y-highPoint.y;
		float highHDist = myPos.x-highPoint.x;
		
		float lowRad = Mathf.Atan2 (lowVDist, lowHDist);
		float highRad = Mathf.Atan2 (highVDist, highHDist);

		float lowDeg = lowRad * 180 / Mathf.PI;
		float highDeg = highRad * 180 / Mathf.PI;
		// Min and Max make the order of the two corners irrelevant.
		float minDeg = Mathf.Min (lowDeg, highDeg);
		float maxDeg = Mathf.Max (lowDeg, highDeg);

		if (deg <= maxDeg && deg >= minDeg) 
		{
			bRet=true;
		}

		return bRet;
	}

	public void LaunchStone(float deg)
	{

		// Only the first launch marks subtitle script 4 finished on the step.
		if (!everLauched) 
		{
			everLauched = true;
			gameObject.GetComponent<Step> ().FinishedSubtitleScriptAtIndex (4);
		}


		// Hit or miss is decided here, once; the flight never changes it.
		canHit = CanHit (deg);

		GameObject stone = GameObject.Instantiate (stonePrefab);
		// The stone is parented to stoneLayer so its localPosition can later be compared with that
		// layer's rect. It is then placed at rotAnchor in world space.
		stone.transform.parent = stoneLayer.transform;
		stone.transform.localScale = Vector3.one;
		stone.transform.position = rotAnchor.transform.position;
		curStone=stone;

		SpeedObject spScript = stone.GetComponent<SpeedObject> ();
		int sign = (toLeft?-1:1);
		// The stone flies opposite the pull. The direction (sign, sign·tan deg) is normalized and
		// scaled to 500. For example, toLeft with deg 30 gives about (-433, -250), and the right
		// side with deg 150 gives about (433, -250).
		Vector2 dir = new Vector2 (sign, sign * Mathf.Tan(deg*Mathf.Deg2Rad));
		dir.Normalize ();
		dir *= stoneSpeed;
		spScript.speedX = dir.x;
		spScript.speedY = dir.y;

		GameObject outsiderEye = (toLeft ? leftEye : rightEye);
		outsiderEye.GetComponent<Image> ().sprite = cuteOutsiderEye;

		AudioManager.instance.PlayEFX (shitFlyClip, false);
	}

	private void RefreshStoneState()
	{
		if (curStone == null)
			return;

		GameObject curFrame;
		GameObject curEye;
		if (toLeft) {
			curFrame = leftAimFrame;
			curEye = leftEye;
		} else {
			curFrame = rightAimFrame;
			curEye = rightEye;
		}

		// The vector from the stone to the frame center is converted into the stone's local space,
		// so the 80 threshold is in those local units.
		Vector3 centerOfFrame = curFrame.transform.position - curStone.transform.position;
		Vector2 uguiDist = new Vector2 (centerOfFrame.x, centerOfFrame.y);
		float distToCenter = MiscUtil.GetLocalVector2 (uguiDist, curStone.transform).magnitude;

		if (canHit) {
			// A stone judged a hit is checked only against the frame center, not against the layer
			// bounds.
			if (distToCenter < 80) {
				Debug.Log ("1");
				WinShoot ();
			}
		} else {
			Rect containerRect = MiscUtil.GetRectTransform (stoneLayer).rect;
			Vector3 stonePosi = curStone.transform.localPosition;
			Debug.Log ("2");
			// A missed stone stays alive until its local position leaves the stone layer's rect on
			// any side.
			if (stonePosi.x < containerRect.xMin || stonePosi.x > containerRect.xMax
			   || stonePosi.y < containerRect.yMin || stonePosi.y > containerRect.yMax) {
				Debug.Log ("3");
				Destroy (curStone);
				RestartShoot ();
			}
		}
	}

	/// <summary>
	/// Hides the current frame, shows the dead eye, and bounces the stone while it fades.
	/// </summary>
	private void WinShoot()
	{
		GameObject curEye = (toLeft ? leftEye : rightEye);
		GameObject curFrame = (toLeft ? leftAimFrame : rightAimFrame);
		curFrame.SetActive (false);
		curEye.GetComponent<Image> ().sprite = deadOutsiderEye;

		SpeedObject spScript = curStone.GetComponent<SpeedObject> ();
		// Reversing only the horizontal speed sends the stone back the way it came while keeping
		// its vertical motion.
		spScript.speedX *= -1;

		// The lambda captures a local copy, so the delayed Destroy hits this stone even though
		// curStone is cleared below.
		GameObject localStone = curStone;
		Sequence sq = DOTween.Sequence ();
		sq.Append (curStone.GetComponent<Image> ().DOFade (0, 2));
		sq.AppendCallback (() =>{Destroy(localStone);});

		sq.Play ();


		// Clearing curStone stops RefreshStoneState from scoring the same hit again on later
		// frames.
		curStone = null;
		if (toLeft) {
			MiscUtil.SendFSMEvent (gameObject, "LEFT_HURT");
			Debug.Log ("4");
		} else {
			Debug.Log ("5");
			MiscUtil.SendFSMEvent (gameObject, "RIGHT_HURT");
		}
	}

	/// <summary>
	/// Moves play to the right target. It sets the side flag in both scripts, mirrors the player
	/// horizontally and re-enables dragging, so CanHit, LaunchStone and the drag clamp all switch
	/// to the right frame and eye.
	/// </summary>
	public void LeftHurtEnded()
	{
		toLeft = false;
		dragScrit.isToLeft = false;
		Vector3 localScale = player.transform.localScale;
		localScale.x*=-1;
		player.transform.localScale = localScale;
		dragScrit.canDrag = true;

		Image img = player.GetComponent<Image> ();
		img.sprite = dragScrit.defaultSprite;
	}
		

	/// <summary>
	/// After a miss, restores the player sprite and the current eye, clears the stone state and
	/// lets the player drag again.
	/// </summary>
	private void RestartShoot()
	{
		Image img = player.GetComponent<Image> ();
		img.sprite = slingPlayerSprite;
		img.SetNativeSize ();

		GameObject curEye = (toLeft ? leftEye : rightEye);
		curEye.GetComponent<Image> ().sprite = defaultOutsiderEye;

		curStone = null;
		canHit = false;
		dragScrit.canDrag = true;

	}
		
}
