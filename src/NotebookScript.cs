/*
 * Handles the notebook dialogue and the passerby bump. Clicking item n plays subtitle n+2 and
 * types CHAPTER_3_2_(12+n) in the player talk box over that clip's length, notifying Step when
 * typing ends. PasserByLastMove sets the passerby's speed from its distance to hitCheck. Update
 * then waits for contact and sends HIT.
 */
using UnityEngine;

public class NotebookScript : MonoBehaviour {

	public TalkBox playerTalkbox;

	public GameObject passerby;
	public GameObject hitCheck;

	bool needToCheckHit;

	void Start () {
	
	}

	void Update () {
		CheckHit();
	}

	public void NotebookItemClicked(int index) {
		Step step = GetComponent<Step>();
		step.PlaySubtitleAtIndexDirectly(2 + index);

		// Example: index 1 plays subtitle 3 and shows CHAPTER_3_2_13 for clip 3's length.
		playerTalkbox.stringID = "CHAPTER_3_2_" + (12 + index);
		playerTalkbox.showAllTime = step.subtitleAudioClips[index+2].length;
		playerTalkbox.gameObject.SetActive(true);

		playerTalkbox.DoLocalize();
		playerTalkbox.TypewriterShow();

		playerTalkbox.typeFinished = ()=>{
			step.FinishedSubtitleScript();
		};
	}

	public void PlayTalkboxEmptyBack() {
		Step step = GetComponent<Step>();
		// Clip 5's length plus one second sets how long the empty-back typing runs before Step is
		// notified.
		playerTalkbox.showAllTime = step.subtitleAudioClips[5].length + 1;

		playerTalkbox.typeFinished = ()=>{
			step.FinishedSubtitleScript();
		};

		playerTalkbox.TypeEmptyBack();
	}

	public void PasserByLastMove() {
		// hitCheck's origin is converted into the passerby's local space so it can be compared
		// with the passerby's right edge.
		Vector3 posi = MiscUtil.GetRectTransform(passerby).InverseTransformPoint(MiscUtil.GetRectTransform(hitCheck).TransformPoint(Vector3.zero));
		float dx = posi.x - MiscUtil.GetRectTransform(passerby).rect.xMax;

		int time = 1;
		// The speed is the distance divided by a time of 1.
		float x = dx / time;

		passerby.GetComponent<SpeedObject>().speedX = x;

		needToCheckHit = true;
	}

	void CheckHit() {
		if (!needToCheckHit) {
			return ; 
		}

		Vector3 posi = MiscUtil.GetRectTransform(passerby).InverseTransformPoint(MiscUtil.GetRectTransform(hitCheck).TransformPoint(Vector3.zero));
		float dx = posi.x - MiscUtil.GetRectTransform(passerby).rect.xMax;

		// A negative dx means the passerby's right edge has passed the hitCheck point, so it stops
		// and HIT is sent once.
		if (dx < 0) {
			needToCheckHit = false;
			passerby.GetComponent<SpeedObject>().speedX = 0;

			MiscUtil.SendFSMEvent(gameObject,"HIT");
		}
	}
}
