/*
 * Turns cloud clicks into progress on the chapter manager's shared counter. Each clicked cloud
 * spawns a zzz that flies from the cloud to the player's zzz point in 2 s. On arrival the counter
 * rises, a sound plays, the progress bar and percentage are redrawn and a "+n%" label appears. The
 * zzz then fades out and is destroyed. Start draws the bar once from whatever progress the manager
 * already holds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class CuteCloudScript : MonoBehaviour
{
	public Chapter3_3Manager chapterManager;
	public GameObject heartCleanPerText;
	public GameObject shadowMask;
	public GameObject shadowInner;
	public GameObject zzzLayer;
	public GameObject playerZzz;
	public GameObject flyZzzPrefab;
	public GameObject addLabelPrefab;
	public GameObject headFrame;
	int cloudClickedCount = 0;

	public AudioClip gainClip;

	int MAX_CLOUD_COUNT = 5;

	void Start ()
	{
		UpdateHeadFrame ();
	}
		
	void Update ()
	{
	}

	public void CloudClicked(GameObject cloud){
		cloudClickedCount++;
		// Only the second click sends NEED_HIDE_SUBTITLE; later clicks do not send it again.
		if (cloudClickedCount == 2) {
			MiscUtil.SendFSMEvent (gameObject, "NEED_HIDE_SUBTITLE");
		}
		GernerateFlyZzz (cloud);
	}

	void UpdateHeadFrame ()
	{
		
		float width = MiscUtil.GetRectTransform (shadowInner).rect.width;
		Vector2 size = MiscUtil.GetRectTransform (shadowMask).sizeDelta;
		size.x = width * chapterManager.effectedCount / chapterManager.MAX_EFFECT_COUNT;
		MiscUtil.GetRectTransform (shadowMask).sizeDelta = size;

		Text text = heartCleanPerText.GetComponent<Text> ();

		text.text = string.Format ("{0} %", chapterManager.GetCurPer ());

		// Completion compares progress with this script's own limit of 5, not with the manager's
		// maximum.
		if (chapterManager.effectedCount == MAX_CLOUD_COUNT) {
			MiscUtil.SendFSMEvent (gameObject, "ALL_CLICKED");
		}
	}

	void GernerateFlyZzz (GameObject oriCloud)
	{
		GameObject flyZzz = GameObject.Instantiate (flyZzzPrefab) as GameObject;
		flyZzz.transform.parent = zzzLayer.transform;
		flyZzz.transform.localScale = Vector3.one;
		// The zzz starts at the cloud's second child, so every cloud needs at least two children.
		Transform zzzSrc = oriCloud.transform.GetChild (1);
		flyZzz.transform.position = zzzSrc.position;
		Vector3 playerZzzPosi = playerZzz.transform.position;

		Sequence seq = DOTween.Sequence ();
		seq.Append (flyZzz.transform.DOMove (playerZzzPosi, 2));
		// Progress is counted when the zzz arrives, not when the cloud is clicked, so several zzz
		// can be in flight and each adds one as it lands.
		seq.AppendCallback (() => {
			chapterManager.effectedCount++;
			AudioManager.instance.PlayEFX(gainClip, false);
			UpdateHeadFrame ();
			GenerateAddLabel ();
		});
		// The 0.3 s fade runs after the progress update, and only then is the object destroyed.
		seq.Append (flyZzz.GetComponent<Image> ().DOFade (0, 0.3f));
		seq.AppendCallback (() => {
			GameObject.Destroy (flyZzz);
		});
		seq.Play ();
	}

	void GenerateAddLabel ()
	{
		GameObject obj = GameObject.Instantiate (addLabelPrefab) as GameObject;
		obj.transform.parent = headFrame.transform;
		obj.transform.localScale = Vector3.one;
		Text text = obj.GetComponent<Text> ();
		text.text = string.Format ("+ {0}%", chapterManager.GetCurPer () - chapterManager.GetPerByCount (chapterManager.effectedCount - 1));
	}



}
