/*
 * Runs the rally. It sizes both frames, spawns the main ball on the left frame, tweens that frame
 * to a random height and then launches the ball. The player moves the right frame with the
 * Vertical axis. Ball speed is derived so one crossing takes oneWayTime seconds. A miss blocks
 * input until RestartClicked starts round 0 again. A main-ball hit on the right frame after
 * alreadyDragedToEnd is set sends the FSM event WIN.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class BreakoutScript : MonoBehaviour {
	
	public GameObject leftFrame;
	public GameObject rightFrame;

	public Text leftCornerText;
	public Text rightCornerText;

	public GameObject shadowLayer;

	public GameObject keycapLayer;
	public GameObject fingerOnMobile;

	public GameObject ballPrefab;
	public GameObject ballLayer;
	public GameObject restartBtn;

	public bool alreadyDragedToEnd;

	public GameObject promptFinger;

	public float oneWayTime = 5f;
	
	int cornerTextFontSizeDefault = 90;
	int cornerTextFontSizeMax = 160;
	/// <summary>
	/// This field is not assigned here, so it is 0 and the shrinking label goes from 90 toward 0.
	/// </summary>
	int cornerTextFontSizeMin;

	public bool canMoveRightFrame = false;

	public bool alreadyMovedFrame;

	public List<BreakoutBall> balls = new List<BreakoutBall>();

	GameObject curMainBall;

	int ballReachedForIndex1;

	int failCount;

	bool failed;

	int nonCloneHitRightFrameCount;

	void Start () {
		AdjustFrameSize();
	}
		
	void Update () {
		UpdateCornerTextFontSize();

		// The raw axis is -1, 0 or 1. The frame moves at one shadowLayer height per 1.5 s; for
		// example, height 600 at deltaTime 0.02 gives 8 units per frame. Movement is clamped
		// inside ballLayer.
		float v = Input.GetAxisRaw("Vertical");
		if (canMoveRightFrame && !failed && v != 0) {
			alreadyMovedFrame = true;

			float xInter = 1.5f;
			float dYMax = MiscUtil.GetRectTransform(shadowLayer).rect.height / (xInter);

			Vector3 posi = MiscUtil.GetRectTransform(rightFrame).localPosition;
			posi.y += v * dYMax * Time.deltaTime;

			float maxY = MiscUtil.GetRectTransform(ballLayer).rect.yMax - MiscUtil.GetRectTransform(rightFrame).rect.yMax;
			float minY = MiscUtil.GetRectTransform(ballLayer).rect.yMin - MiscUtil.GetRectTransform(rightFrame).rect.yMin;
			posi.y = Mathf.Clamp(posi.y,minY,maxY);
			
			MiscUtil.GetRectTransform(rightFrame).localPosition = posi;

			// Hides the keyboard prompt once the player has moved the frame.
			keycapLayer.SetActive(false);
		} 
	}

	void UpdateCornerTextFontSize() {
		RectTransform parent = GetComponent<RectTransform>();
		float width = parent.rect.width;

		RectTransform shadowIndo = shadowLayer.GetComponent<RectTransform>();
		float x = shadowIndo.localPosition.x;

		// half is 20% of the width. Example: width 1000 and x 100 give percent 0.5, so the growing
		// label is 125 and the shrinking one is 45.
		double half = width * 0.4 / 2;

		float percent = x / (float)half;
		percent = Mathf.Abs(percent);
		percent = Mathf.Clamp(percent,0,1);

		int leftFontSize = (int)((cornerTextFontSizeMax - cornerTextFontSizeDefault) * percent + cornerTextFontSizeDefault);
		int rightFontSize = (int)((cornerTextFontSizeMin - cornerTextFontSizeDefault) * percent + cornerTextFontSizeDefault);

		// The enlarged label switches sides depending on which way shadowLayer is offset.
		if (x > 0) {
			rightCornerText.fontSize = rightFontSize;
			leftCornerText.fontSize = leftFontSize;
		} else {
			rightCornerText.fontSize = leftFontSize;
			leftCornerText.fontSize = rightFontSize;
		}
	}

	void AdjustFrameSize() {
		RectTransform one = GetComponent<RectTransform>();
		float oneWidth = one.rect.width;

		float frameWidth = 650;
		// Caps frame width at 650 or about a third of the total width. For example, a width of
		// 1600 gives 536.
		float halfAreaWidth = (oneWidth / 2) * 0.67f;
		frameWidth = Mathf.Min(frameWidth,halfAreaWidth);

		Vector2 inArg = leftFrame.GetComponent<RectTransform>().sizeDelta;
		inArg.x = frameWidth;
		leftFrame.GetComponent<RectTransform>().sizeDelta = inArg;

		inArg = rightFrame.GetComponent<RectTransform>().sizeDelta;
		inArg.x = frameWidth;
		rightFrame.GetComponent<RectTransform>().sizeDelta = inArg;

	}

	public void SetCanMoveBoard() {
		canMoveRightFrame = true;
	}
		
	public void ShowControlPrompt() {
		if (alreadyMovedFrame) {
			return ;
		}

		if (MiscUtil.IsMobilePlatform()) {
			fingerOnMobile.SetActive(true);
			MiscUtil.SendFSMEvent(fingerOnMobile,"SHOW");
			keycapLayer.SetActive(false);
		} else {
			fingerOnMobile.SetActive(false);
			keycapLayer.SetActive(true);
		}
	}

	public void BeginBattle() {
		BeginProcess(0);
	}

	/// <summary>
	/// Divides the gap between the frames by owt seconds and converts the result to distance per
	/// fixed step. Example: gap 900, owt 5 and fixedDeltaTime 0.02 give 3.6.
	/// </summary>
	public float GetBallSpeed(float owt) {
		RectTransform frame1 = MiscUtil.GetRectTransform(leftFrame);
		RectTransform frame2 = MiscUtil.GetRectTransform(rightFrame);
			
		float dx = frame2.localPosition.x - frame1.localPosition.x - frame1.rect.width; 
		float x = (dx/ owt) * Time.fixedDeltaTime;
		return x;
	}


	public void BallReachedForIndex(int i) {
		if (i == 1) {
			ballReachedForIndex1 ++;
			if (ballReachedForIndex1 == 2) {
				
			}
		}
	}
		
	void BeginProcess(int i) {
		GameObject ball;
		RectTransform frame1 = MiscUtil.GetRectTransform(leftFrame);

		bool isMain;
		// A new main ball is created only when none exists. ProcessFailForIndex and Restart clear
		// curMainBall to force a new one.
		if (curMainBall == null) {
			isMain = true; 

			ball = Instantiate(ballPrefab);
			curMainBall = ball;

			ball.transform.SetParent(leftFrame.transform);
			ball.transform.localScale = Vector3.one;



			RectTransform inRe = ball.GetComponent<RectTransform>();
			float ballSize = inRe.rect.height;

			// The ball sits just past the frame's right edge as its child, so it rides along with
			// the frame's tween until launch.
			float x = frame1.rect.xMax + ballSize / 2;
			ball.transform.localPosition = new Vector3(x,0,0);

			BreakoutBall bb = ball.GetComponent<BreakoutBall>();

			bb.speedX =  GetBallSpeed(oneWayTime); 
			bb.shadowLayer = shadowLayer;
			bb.ballLayer = ballLayer;
			bb.leftFrame = leftFrame;
			bb.rightFrame = rightFrame;
			bb.breakoutScript = this;
		} else {
			isMain = false;
			ball = curMainBall;
		}

		// The integer Random.Range excludes 235, so the offset is 150 to 234, up or down.
		int yDis = Random.Range(150,235) * (MiscUtil.RandomBool()?1:-1);

		Sequence seq = DOTween.Sequence();
		seq.Append(frame1.DOLocalMoveY(yDis,1f));
		seq.AppendInterval(0.8f);

		seq.AppendCallback(()=>{
			BreakoutBall bb = ball.GetComponent<BreakoutBall>();
			bb.BeginProcess(i);
		});
		seq.Play();

		balls.Add(ball.GetComponent<BreakoutBall>());
	}  

	public void BallOut(BreakoutBall ball) {

		// Only the first miss counts; later calls are ignored until Restart clears failed.
		if (failed) {
			return ;
		}

		failed = true;
		ball.failed = true;
		// Stops clone fade sequences, which also cancels their destroy callbacks. Restart later
		// destroys those clones through balls.
		DOTween.Kill("BallFadeSeq");

		restartBtn.SetActive(true);

		failCount ++;
		// From the second miss on, the drag prompt appears unless the drag was already completed.
		if (failCount >= 2) {
			ShowPrompt();
		}
	}

	public void ShowPrompt() {

		if (alreadyDragedToEnd) {
			return  ;
		}

		promptFinger.SetActive(true);
		MiscUtil.SendFSMEvent(promptFinger,"SHOW");
	}
		

	public void ReachedScreenRightEdge() {
		foreach (var item in balls) {
			if (item != null) {
				item.speedX = 0f;
				item.speedY = 0f;
			}
		}
		DOTween.Kill("BallFadeSeq");
	}

	public void RestartClicked() {
		Restart();
	}

	void Restart() {
		foreach (var item in balls) {
			if (item != null) {
				Destroy(item.gameObject);
			}
		}

		nonCloneHitRightFrameCount = 0;
		restartBtn.SetActive(false);
		balls.Clear();
		curMainBall = null;

		BeginProcess(0);

		failed = false;

		promptFinger.SetActive(false);

	}



	public void BallReachedRightFrame(BreakoutBall ball) {
		// Returning clones fade out over one second and are then destroyed.
		if (ball.isCloned) {
			Sequence seq = DOTween.Sequence();
			seq.Append(ball.GetComponent<Image>().DOFade(0f,1f));
			seq.AppendCallback(()=>{
				Destroy(ball.gameObject);
			});
			seq.Play();
			seq.SetId("BallFadeSeq");
		} else if (alreadyDragedToEnd) {
			canMoveRightFrame = false;

			MiscUtil.SendFSMEvent(gameObject,"WIN");
		}
	}
		
	public void ProcessFailForIndex(int i){
		curMainBall = null;
	}

}
