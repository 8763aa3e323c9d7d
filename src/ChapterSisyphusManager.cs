/*
 * Runs the Sisyphus chapter scene. Input or a timer steps the climber up the hill line, and a
 * ScrollBack timer that reschedules itself slides him back down. Each step checks whether the rock
 * has passed the top of the canvas. On reaching the top, progress is saved and the rock tweens
 * down the slope. Then, depending on chapterIndex, the climb resets (chapter 4) or the scene fades
 * out and loads the next one. Chapter 3 only leaves once both the fall sequence and
 * ReadAllReadFinished have happened.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChapterSisyphusManager : ChapterBaseManager {

	// ---- unity properties  ----

	public Sprite[] sisyphusSprites;
	public GameObject sisyphus;
	public GameObject rock;
	public GameObject hillLine;
	public GameObject fallSisyphus;
	public GameObject prompt;
	public GameObject chapter3Step;
	public GameObject chapter4Step;
	public GameObject fallParent;
	public float interX = 30f;
	public float scrollBackTimeInterval = 0.5f;
	public float autoForwardTimeInterval = 0.5f;

	/// <summary>
	/// This is static, so it must be set before the scene loads; every chapter-specific branch
	/// below reads it, and only values 1 to 4 are handled.
	/// </summary>
	public static int chapterIndex = 1;

	// ---- private properties  ----

	private bool isLastClickedLeft = false; // 上一次点击是左腿，倒退
	private float tan; // 单位移动的倾角
	private int index = 0;
	private Vector3 oriPlayerLocalPosi;
	private Vector3 oriRockWorldPosi;
	[SerializeField]
	public GameObject canvasGUIHeight;
	public float maxY = 640f;
	private bool reachedTop = false;
	private bool isFirstClick = true;
	private bool everHid = false;
	private bool everMoved = false;
	/// <summary>
	/// Counts arrivals at the top; input is read only while this is at most 1, and chapter 4 starts
	/// AutoForward when it reaches 2.
	/// </summary>
	private int reachedTopCount = 0;
	/// <summary>
	/// These two flags form a join for chapter 3: whichever of GotoNextScene and
	/// ReadAllReadFinished runs second loads the scene.
	/// </summary>
	private bool isAllLogicFinsihed = false;
	private bool isAllReadFinished = false;

	// Init
	void Awake() {
		chapter3Step.SetActive(false);
		chapter4Step.SetActive(false);
		if (chapterIndex == 3) {
			chapter3Step.SetActive(true);
		} else if (chapterIndex == 4) {
			chapter4Step.SetActive(true);
		}
		base.Awake();
	}

	private void SaveProcessForSisyphus() {
		if (chapterIndex <= 3) {
			var nextLevelName = LevelManager.GetLevelName(chapterIndex + 1, 1);
			SaveManager.SaveProcessForName(nextLevelName);
		} else if (chapterIndex == 4) {
			var levelName = "Chapter_end";
			SaveManager.SaveProcessForName(levelName);
		}
	}

	// Use this for initialization
	void Start() {
		base.Start();

		// The hill line's height over width is the slope every step follows; for example, a 600 by
		// 300 line gives tan 0.5.
		Vector2 size = hillLine.GetComponent<RectTransform>().sizeDelta;
		this.tan = size.y / size.x;
		oriPlayerLocalPosi = sisyphus.transform.localPosition;
		oriRockWorldPosi = rock.transform.position;

		if (chapterIndex != 4) {
			this.ScrollBack();
		}

		fallSisyphus.SetActive(false);
		if (!MiscUtil.IsMobilePlatform()) {
			// pc
			if (chapterIndex == 1) {
				prompt.SetActive(true);
			} else {
				prompt.SetActive(false);
			}
		} else {
			// mobile
			prompt.SetActive(false);
			// Mobile has no alternating keys, so each tap moves twice as far and sliding back runs
			// half as often.
			interX *= 2;
			scrollBackTimeInterval *= 2;
		}

		PlayBGM();

		if (chapterIndex != 4) {
			bell.GetComponent<Image>().color = Color.white;
			bell.GetComponent<Bell>().Show(true);			
		}
	}

	void PlayBGM() {
		AudioManager.instance.musicSource2.loop = true;
		AudioManager.instance.musicSource2.volume = 1;
		AudioManager.instance.musicSource2.Play("Wind");
		// Every branch restarts the volume at 0 and fades in: chapter 4 to 0.3 and chapter 3 to
		// 0.5 over 10 seconds, the others to full over 4 seconds.
		if (chapterIndex == 4) {
			AudioManager.instance.musicSource2.volume = 0;
			AudioManager.instance.musicSource2.DOFade(0.3f, 10);
		} else if (chapterIndex == 3) {
			AudioManager.instance.musicSource2.volume = 0;
			AudioManager.instance.musicSource2.DOFade(0.5f, 10);
		} else {
			AudioManager.instance.musicSource2.volume = 0;
			AudioManager.instance.musicSource2.DOFade(1f, 4);
		}
	}

	// Update is called once per frame
	void Update() {
		CheckKeyDown();
	}

	void CheckKeyDown() {
		if (reachedTop) { // 冻结运动
			return;
		}
		if (reachedTopCount <= 1) {
			if (MiscUtil.IsMobilePlatform()) {
				CheckKeyDownMobile();
			} else {
				CheckKeyDownPC();
			}
		}
	}

	void CheckKeyDownMobile() {
		if (Input.GetMouseButtonDown(0)) {
			MakeSisyphusActOneStep(true);
		}
	}

	/// <summary>
	/// A step happens only when the pressed arrow differs from the last one, so the player must
	/// alternate keys; repeating the same arrow does nothing except on the very first press.
	/// </summary>
	void CheckKeyDownPC() {
		bool makeMove = false;
		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			if (!isLastClickedLeft) { // 原来正常行走
				makeMove = true;
			}
			isLastClickedLeft = true; // 往回
			if (isFirstClick) {
				makeMove = true;
				isFirstClick = false;
			}
		} else if (Input.GetKeyDown(KeyCode.RightArrow)) {
			if (this.isLastClickedLeft) {
				makeMove = true;
				// 隐藏提示语
				HidePrompt();
			}
			isLastClickedLeft = false; // 正常行走
			if (isFirstClick) {
				makeMove = true;
				isFirstClick = false;
			}
		}
		if (makeMove) {
			MakeSisyphusActOneStep(true);
		}
	}

	void HidePrompt() {
		if (!everHid) {
			everHid = true;
			StartCoroutine(MiscUtil.DelaySeconds(2.5f, () => {
				prompt.SetActive(false);
			}));
		}
	}

	/// <summary>
	/// Reschedules itself every scrollBackTimeInterval for as long as it runs; while not frozen and
	/// above the starting height, it takes one step down, which the player must outpace.
	/// </summary>
	void ScrollBack() {
		if (!reachedTop) { // 保持不动
			if (sisyphus.transform.localPosition.y > oriPlayerLocalPosi.y) {
				this.MakeSisyphusActOneStep(false);
			}
		}
		StartCoroutine(MiscUtil.DelaySeconds(scrollBackTimeInterval, ScrollBack));
	}

	void AutoForward() {
		if (!reachedTop) { // 保持不动
			MakeSisyphusActOneStep(true);
		}
		StartCoroutine(MiscUtil.DelaySeconds(autoForwardTimeInterval, AutoForward));
	}

	void CheckEverMoved() {
		if (!everMoved) {
			everMoved = true;
			if (chapterIndex == 3) {
				MiscUtil.SendFSMEvent(chapter3Step, "BEGIN");
			}
		}
	}

	void MakeSisyphusActOneStep(bool up) {
		CheckEverMoved();
		// Going down adds Length - 1 instead of subtracting 1, so the modulo stays non-negative:
		// with 4 sprites and index 5 (frame 1), a down step gives 8, which is frame 0.
		int dir = up ? 1 : -1;
		// player
		this.index += up ? 1 : this.sisyphusSprites.Length - 1;
		int rIndex = this.index % this.sisyphusSprites.Length;
		this.sisyphus.GetComponent<Image>().sprite = this.sisyphusSprites[rIndex];
		Vector3 sisyphPosi = sisyphus.transform.localPosition;
		// Each step moves interX along x and interX times tan along y, for example 30 and 15 for
		// tan 0.5; both are negated when going down.
		sisyphPosi.x += interX * dir;
		sisyphPosi.y += interX * this.tan * dir;
		sisyphus.transform.localPosition = sisyphPosi;
		Debug.Log("Y: " + rock.transform.position.y);

		// rock
		float blockTopWoldY = canvasGUIHeight.GetComponent<RectTransform>().sizeDelta.y * canvasGUIHeight.transform.localScale.y;
		if (rock.transform.position.y > blockTopWoldY) {
			this.ReachedTop();
		}
	}

	private void ReachedTop() {
		reachedTopCount++;
		SaveProcessForSisyphus();
		if (chapterIndex == 4) {
			MiscUtil.SendFSMEvent(chapter4Step, "REACHED_TOP");
		}
		reachedTop = true;
		// 切换到fall的动画帧
		fallSisyphus.SetActive(true);
		// Both objects are moved under fallParent before sisyphus is deactivated, so their motion
		// no longer follows his transform.
		fallSisyphus.transform.parent = fallParent.transform;
		rock.transform.parent = fallParent.transform;
		sisyphus.SetActive(false);
		// 过了指定时间后，moveBack
		int destY = -900;
		// destX keeps the rock on the hill slope while it falls to y -900; for example, a rock at
		// (100, 200) with tan 0.5 gives (-900 - 200) / 0.5 + 100 = -2100.
		float destX = (destY - rock.transform.localPosition.y) / tan + rock.transform.localPosition.x;
		var seq = DOTween.Sequence();
		seq.Append(rock.transform.DOLocalMove(new Vector3(destX, destY), 3).SetEase(Ease.InSine));
		float the1DelayInEnd = 3;
		if (chapterIndex == 2) {
			the1DelayInEnd = 8;
		}

		// One second after the fall, chapter 4 restores the starting sprite, the positions and the
		// rock's parent, then unfreezes so the climb can repeat.
		if (chapterIndex == 4) {
			seq.AppendInterval(1).AppendCallback(() => {
				// 重置
				this.fallSisyphus.SetActive(false);
				this.sisyphus.SetActive(true);
				this.sisyphus.GetComponent<Image>().sprite = this.sisyphusSprites[0];
				this.sisyphus.transform.localPosition = this.oriPlayerLocalPosi;
				this.rock.transform.position = this.oriRockWorldPosi;
				this.rock.transform.parent = this.sisyphus.transform;
				this.reachedTop = false;
				if (this.reachedTopCount == 2) {
					AutoForward();
				}
			});
		} else {
			// After the fall plus 3 seconds, the wind fades over 1 second and then stops while the
			// fallen figure, hill and subtitle are hidden; the scene is left after a further 3
			// seconds, or 8 in chapter 2.
			seq.AppendInterval(3)
			.AppendCallback(() => {
				var seq2 = DOTween.Sequence();
				seq2.Append(AudioManager.instance.musicSource2.DOFade(0, 1).SetEase(Ease.Linear));
				seq2.AppendCallback(() => {
					AudioManager.instance.musicSource2.Stop();
				});
				seq2.Play();

				this.fallSisyphus.SetActive(false);// 终点场景：不再落回来，而是结束
				this.hillLine.SetActive(false);			
				subtitleText.gameObject.SetActive(false);
			})
			.AppendInterval(the1DelayInEnd).AppendCallback(() => {
				GotoNextScene();
			});
		}
		seq.Play();
	}

	void GotoNextScene() {
		isAllLogicFinsihed = true;
		// Chapter 3 also waits for ReadAllReadFinished; other chapters leave at once, and chapter
		// 4 has no scene to load below.
		if (chapterIndex == 3) {
			if (isAllReadFinished) {
				GotoNextSceneInner();
			}
		} else {
			GotoNextSceneInner();
		}
	}

	void GotoNextSceneInner() {
		if (chapterIndex == 1) {
			SceneManager.LoadScene("Chapter2_1");
		} else if (chapterIndex == 2) {
			var isDemo = ConfigManager.isDemoMode;
			if (isDemo) {
				SceneManager.LoadScene("EndOfDemo");
			} else {
				SceneManager.LoadScene("Chapter3_1");
			}
		} else if (chapterIndex == 3) {
			SceneManager.LoadScene("Chapter4_1");
		}		
	}

	public void ReadAllReadFinished() {
		isAllReadFinished = true;
		if (isAllLogicFinsihed) {
			GotoNextSceneInner();
		}
	}

	public void FadeBGM2(float dt) {
		AudioManager.instance.musicSource2.Fade(dt, () => {
			AudioManager.instance.musicSource2.Stop();
		});
	}
}
