/*
 * Drives one ball per physics step. It bounces off shadowLayer's top and bottom, tests the right
 * frame for a hit or miss, and on the return trip steers the left frame toward itself and bounces
 * off it. Crossing the middle calls CrossMiddleLogic, which retargets vertical speed by round:
 * round 0 uses one ball, round 1 splits into two, round 2 into three. Clones start already crossed
 * and never move the left frame. Outcomes reach BreakoutScript through BallOut,
 * BallReachedRightFrame and ReachedScreenRightEdge.
 */
using UnityEngine;

public class BreakoutBall : MonoBehaviour {

	public GameObject shadowLayer;
	public GameObject ballLayer;

	bool crossed;

	public bool inReturn;

	bool running;

	/// <summary>
	/// Round number; it advances each time the ball bounces off the left frame.
	/// </summary>
	int processIndex;

	/// <summary>
	/// Hides the inherited transform with the RectTransform fetched in Start, and every rect test
	/// below uses it.
	/// </summary>
	RectTransform transform;

	public bool failed;

	public bool isCloned;

	public GameObject leftFrame;
	public GameObject rightFrame;

	public BreakoutScript breakoutScript;

	public float speedX{get;set;}
	public float speedY{get;set;}

	void Start () {
		transform = MiscUtil.GetRectTransform(gameObject);
	}


	void Update () {
	
	}

	void FixedUpdate () {
		if (running) {

			Vector3 posi = transform.localPosition;

			// The ball's own rect extents are added to its position, so the ball's edge, not its
			// centre, triggers the bounce.
			if (posi.y + transform.rect.yMax >  MiscUtil.GetRectTransform(shadowLayer).rect.yMax || 
				posi.y + transform.rect.yMin <  MiscUtil.GetRectTransform(shadowLayer).rect.yMin) {
				speedY *= -1;
			}


			// Once failed is set, the right-frame test is skipped and the ball flies on to the
			// screen edge.
			if (!failed) {
				if (posi.x + transform.rect.xMax > MiscUtil.GetRectTransform(rightFrame).rect.xMin 
					+ MiscUtil.GetRectTransform(rightFrame).localPosition.x) {

					// A miss is when the ball centre is above or below the frame's vertical
					// extent. A hit reverses x, starts the return and notifies the script.
					if (posi.y > MiscUtil.GetRectTransform(rightFrame).localPosition.y + MiscUtil.GetRectTransform(rightFrame).rect.yMax ||
						posi.y < MiscUtil.GetRectTransform(rightFrame).localPosition.y + MiscUtil.GetRectTransform(rightFrame).rect.yMin) {

						breakoutScript.BallOut(this);
						breakoutScript.ProcessFailForIndex(processIndex);
					} else {
						speedX *= -1;		
						inReturn = true;

						breakoutScript.BallReachedRightFrame(this);
					}

				} 
			}


			if (inReturn) {
				if (posi.x + transform.rect.xMin <
					MiscUtil.GetRectTransform(leftFrame).rect.xMax 
					+ MiscUtil.GetRectTransform(leftFrame).localPosition.x) {

					speedX *= -1;

					processIndex ++;
					crossed = false;
					inReturn = false;
				} 
			}

			// Only the original ball steers the left frame. Catch-up speed is one ballLayer height
			// per 1.5 s; for example, a height of 600 at fixedDeltaTime 0.02 gives 8 units per
			// step, and within that distance the frame snaps to the ball.
			if (inReturn && !isCloned) {

				Vector3 frameLocalPosi = MiscUtil.GetRectTransform(leftFrame).localPosition;

				float ballLayerSize = MiscUtil.GetRectTransform(ballLayer).rect.height;
				double yToCatchUp = (ballLayerSize / 1.5) *  (double)Time.fixedDeltaTime;
				float frameY = frameLocalPosi.y;
				float ballY = transform.localPosition.y;
				float delta = ballY - frameY;
				if (Mathf.Abs(delta) > yToCatchUp) {
					frameLocalPosi.y = frameLocalPosi.y + (float)yToCatchUp * (delta > 0 ? 1 : -1);
				} else {
					frameLocalPosi.y = transform.localPosition.y;
				}

				// These limits, computed from rightFrame's rect, keep the frame inside ballLayer.
				float maxY = MiscUtil.GetRectTransform(ballLayer).rect.yMax - MiscUtil.GetRectTransform(rightFrame).rect.yMax;
				float minY = MiscUtil.GetRectTransform(ballLayer).rect.yMin - MiscUtil.GetRectTransform(rightFrame).rect.yMin;
				frameLocalPosi.y = Mathf.Clamp(frameLocalPosi.y,minY,maxY);

				MiscUtil.GetRectTransform(leftFrame).localPosition = frameLocalPosi;
			}

			// Speeds are per fixed step, not per second, because GetBallSpeed already multiplies
			// by fixedDeltaTime.
			posi.x += speedX;
			posi.y += speedY;


			transform.localPosition = posi;

			// The middle is shadowLayer's x position. The crossed flag limits retargeting to once
			// per trip.
			if (!crossed) {
				if (posi.x > MiscUtil.GetRectTransform(shadowLayer).localPosition.x) {
					CrossMiddleLogic();
				}

			}

			// A missed ball reaching ballLayer's right edge freezes every ball.
			if (failed) {
				if (posi.x + transform.rect.xMax > MiscUtil.GetRectTransform(ballLayer).localPosition.x 
					+ MiscUtil.GetRectTransform(ballLayer).rect.xMax) {
					 breakoutScript.ReachedScreenRightEdge();
				}
			}
		}

		Debug.Log(Time.fixedDeltaTime);
	}
		
	void CrossMiddleLogic() {
		
		Vector3 posi = transform.localPosition;


		crossed = true;
		// Round 0: vertical speed is half of speedX, pointed toward y = 0. Example: speedX 10 at y
		// 50 gives speedY -5.
		if (processIndex == 0) {
			if (posi.y > 0) {
				speedY = -speedX / 2;
			} else {
				speedY = +speedX / 2;
			}
		} else if (processIndex == 1) {
			// Round 1: this ball and a clone aim at two points yInter apart around a random y1 on
			// the opposite half. Slope times speedX makes each ball reach its height at the frame.
			// Example: frame height 400 gives yInter 120, so y1 = -150 targets -90 and -210.
			GameObject another = CloneBall();

			BreakoutBall another1 = another.GetComponent<BreakoutBall>();

			breakoutScript.balls.Add(another1);

			// Horizontal distance still to travel: the right frame's left edge minus half the
			// ball's height.
			float xDistance = MiscUtil.GetRectTransform(rightFrame).localPosition.x 
				+ MiscUtil.GetRectTransform(rightFrame).rect.xMin 
				- this.transform.rect.height / 2; 

			float frameHeight = MiscUtil.GetRectTransform(rightFrame).rect.height;
			float yInter = frameHeight * 0.3f;
	
			int y1 = Random.Range(100,235);
			if (transform.localPosition.y > 0) {
				y1 *= -1;
			}
			float y2 = y1 + yInter/2;
			float y3 = y1 - yInter/2;

			float thisY = transform.localPosition.y;
			float dy1 = y2 - thisY;
			float dy2 = y3 - thisY;
			float ys1 = (dy1 / xDistance) * speedX;
			float ys2 = (dy2 / xDistance) * speedX;

			speedY = ys1;
			another1.speedY = ys2;
		} else if (processIndex == 2){
			// Round 2: three balls aim near the top, at a random middle height between -200 and
			// 200, and near the bottom. The top and bottom targets lie 50 to 150 units inside the
			// layer edge.
			float ballLayerSize = MiscUtil.GetRectTransform(ballLayer).rect.height;
			float minDis = 150;
			float nearMax = 50;
			float nearMin = 50;
			float xDistance = MiscUtil.GetRectTransform(rightFrame).localPosition.x 
				+ MiscUtil.GetRectTransform(rightFrame).rect.xMin 
				- this.transform.rect.height / 2; 

			float maxY = Random.Range( MiscUtil.GetRectTransform(ballLayer).rect.yMax - minDis, 
				MiscUtil.GetRectTransform(ballLayer).rect.yMax - nearMax);
			float middleY = Random.Range(-200,200);
			float minY = Random.Range(MiscUtil.GetRectTransform(ballLayer).rect.yMin + nearMin, MiscUtil.GetRectTransform(ballLayer).rect.yMin + minDis);
			float thisY = transform.localPosition.y;
			float speedUp = (maxY - thisY) / xDistance * speedX;
			float speedMiddle = (middleY - thisY) / xDistance * speedX;
			float speedDown = (minY - thisY) / xDistance * speedX;

			GameObject another1 = CloneBall();
			BreakoutBall another11 = another1.GetComponent<BreakoutBall>();
			breakoutScript.balls.Add(another11);

			GameObject another2 = CloneBall();
			BreakoutBall another22 = another2.GetComponent<BreakoutBall>();
			breakoutScript.balls.Add(another22);

			speedY = speedMiddle;
			another11.speedY = speedUp;
			another22.speedY = speedDown;
		}
	}

	/// <summary>
	/// The clone starts running and already crossed, so it will not split again this trip. The
	/// caller sets speedY, and alpha 0.9 distinguishes clones visually.
	/// </summary>
	GameObject CloneBall(){
		GameObject go = Object.Instantiate(gameObject);
		go.transform.parent = transform.parent;
		go.transform.localScale = transform.localScale;
		go.transform.localPosition = transform.localPosition;

		BreakoutBall bb = go.GetComponent<BreakoutBall>();
		bb.isCloned = true;
		bb.running = true;
		bb.crossed = true;
		bb.inReturn = false;

		bb.speedX = speedX;
		bb.ballLayer = ballLayer;
		bb.shadowLayer = shadowLayer;

		UnityEngine.UI.Image ima = bb.GetComponent<UnityEngine.UI.Image>();
		Color co = ima.color;
		co.a = 0.9f;
		ima.color = co;
		return go;
	}

	/// <summary>
	/// Reparents the ball from the left frame to ballLayer so it stops following the frame's tween,
	/// then starts movement.
	/// </summary>
	public void BeginProcess(int pr) {
		processIndex = pr;
		transform.parent = ballLayer.transform;
		running = true;
	}


		
}
