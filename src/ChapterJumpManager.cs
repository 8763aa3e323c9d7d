/*
 * Keeps one persistent chapter manager across reloads of the jump scene and hands the scene's
 * music object to the main step FSM. It also adds up score toward a target that starts the next
 * subtitle. BeforeExist destroys the carried-over objects and loads the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ColorSwitchGame;

public class ChapterJumpManager : ChapterBaseManager {

	public GameObject stepRoot;
	public GameObject subtitleRoot;
	public bool inRestart;

	static public ChapterJumpManager instance = null;

	// hide gamecontroller
	private CSGGameController gameController;

	public GameObject mainStep;
	int score;
	public int nextNeedScore;

	void Awake() {
		if (instance == null) {
			instance = this;
			base.Awake ();
		}
		else if (instance != this) {
			instance.inRestart = true;
			Destroy(gameObject);  
		}
		// Runs for the surviving object and the duplicate alike, so after a reload the kept
		// instance points at the new scene's game controller.
		instance.gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<CSGGameController> ();
		DontDestroyOnLoad (gameObject);
	}

	void Start() {
		base.Start ();

		var musicObj = GameObject.FindGameObjectWithTag ("Music");
		MiscUtil.GetFSMByName (mainStep, "FSM").Fsm.GetFsmGameObject ("musicSource").Value = musicObj;
	}

	void Update () {
		
	}

	public void ChangeScore(int changeValue) {
		// The subtitle fires on exact equality only, so a change that jumps past nextNeedScore
		// does not start it.
		score += changeValue;

		// reach target
		if (score == nextNeedScore) {
			MiscUtil.SendFSMEvent (mainStep, "BEGIN_SUBTITLE");
		}
	}

	public void BeforeExist() {
		var shopCanvas = GameObject.Find ("CanvasShop");
		var musicSource = GameObject.Find ("MusicSource");
		Destroy (shopCanvas);
		Destroy (musicSource);
		Destroy (gameObject);
			
		SceneManager.LoadScene ("XtremeNoBrakes");
	}
}
