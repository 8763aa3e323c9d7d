/*
 * Runs a scene as a chain of timed workflow steps. An optional first page step, added only when
 * steps[0] is active at start, fades a black panel out and back in and then advances. Each eye
 * step after that shows the eye and waits for EyeControl's eyePartFinished event, which fades to
 * black and advances the WorkflowManager. eyeTag is shared state: each page step sets it for the
 * next eye step's Init, and the value 2 marks the final round. Alongside the steps, a looping
 * coroutine plays the alarm clip and shakes the alarm every alarmInterval seconds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class Chapter1_1Manager : MonoBehaviour
{
	public GameObject[] steps;
	public GameObject eye;
	public GameObject ellipse;
	public GameObject alarm;
	public GameObject blackPannel;
	public AudioClip alarmClip;
	public float alarmInterval;

	int eyeTag = 0;
	WorkflowManager mainProcess;
    IEnumerator coroutine;
	// Use this for initialization
	void Start ()
	{
		// The coroutine instance is kept in a field so EyeSkipClicked can stop this exact loop
		// later.
		coroutine = IntervalLoopAlarm ();
		StartCoroutine (coroutine);
		EyeControl control = ellipse.GetComponent<EyeControl> ();
		// EyeClosed is the only place the workflow advances after an eye step, because EyeProcess
		// never calls wm.Next itself.
		control.eyePartFinished += new System.Action<int> ( EyeClosed );
		control.eyeSkipClicked += new System.Action (EyeSkipClicked);
		MainProcess ();
	}

	void Update ()
	{
		Debug.Log ("DeltaTime:" + Time.deltaTime);

	}

	public void MainProcess() {
		mainProcess = new WorkflowManager ();
		// If steps[0] is inactive at start, the first page is skipped and the workflow opens on
		// the eye step with eyeTag still 0.
		if (steps [0].activeSelf) {
			mainProcess.AddWork(new Workflow((wm)=>{
				steps[0].SetActive(true);
				eye.SetActive(false);
				blackPannel.SetActive(true);
				// Fade to transparent over 2 s, hold 3 s, fade back to opaque over 2 s, then
				// advance, so a page lasts about 7 s.
				Sequence seq = DOTween.Sequence();
				seq.Append(blackPannel.GetComponent<Image>().DOFade(0,2))
					.AppendInterval(3)
				.Append(blackPannel.GetComponent<Image>().DOFade(1,2))
					.AppendCallback(()=>{
						wm.Next();
					});
				seq.Play();
				eyeTag = 0;
			}));
		}
		mainProcess.AddWork(new Workflow(EyeProcess));
		mainProcess.AddWork(new Workflow((wm)=>{
			eye.SetActive(false);
			steps[0].SetActive(false);
			steps[1].SetActive(true);
			blackPannel.SetActive(true);
			Sequence seq = DOTween.Sequence();
			seq.Append(blackPannel.GetComponent<Image>().DOFade(0,2))
					.AppendInterval(3)
				.Append(blackPannel.GetComponent<Image>().DOFade(1,2))
					.AppendCallback(()=>{
						wm.Next();
					});
			seq.Play();
			eyeTag = 1;
		}));
		mainProcess.AddWork(new Workflow(EyeProcess));
		mainProcess.AddWork(new Workflow((wm)=>{
			eye.SetActive(false);
			steps[0].SetActive(false);
			steps[1].SetActive(false);
			steps[2].SetActive(true);
			blackPannel.SetActive(true);
			Sequence seq = DOTween.Sequence();
			// The hold here is 1.5 s, so this last page lasts about 5.5 s.
			seq.Append(blackPannel.GetComponent<Image>().DOFade(0,2))
					.AppendInterval(1.5f)
				.Append(blackPannel.GetComponent<Image>().DOFade(1,2))
					.AppendCallback(()=>{
						wm.Next();
					});
			seq.Play();
			eyeTag = 2;
		}));
		mainProcess.AddWork(new Workflow(EyeProcess));

		mainProcess.Begin();
	}

	public void LoadNextWoek(WorkflowManager wm) {
		LoadNext();
	}

	/// <summary>
	/// No wm.Next here: the workflow stays on this step until EyeControl raises eyePartFinished and
	/// EyeClosed calls mainProcess.Next.
	/// </summary>
	public void EyeProcess(WorkflowManager wm) {
		foreach (GameObject obj in steps) {
			obj.SetActive(false);
		}
		eye.SetActive(true);
		ellipse.GetComponent<EyeControl>().Init(eyeTag);
		blackPannel.SetActive(true);
		Sequence seq = DOTween.Sequence();
		seq.Append(blackPannel.GetComponent<Image>().DOFade(0,2))
			.AppendCallback(()=>{
				blackPannel.SetActive(false);
			});
		seq.Play();
	}

	void EyeSkipClicked ()
	{
		// Only in the final round does a skip fade the effect audio out over 1 s, then stop the
		// alarm loop and restore the effect volume to 1.
		if (eyeTag == 2) {
			AudioManager.instance.FadeEFX (1, () => {
				StopCoroutine(coroutine);
				AudioManager.instance.StopEFX();
				AudioManager.instance.efxSource.volume = 1;
			}, true);
		}
	}

	void EyeClosed (int tag)
	{
		blackPannel.SetActive(true);
		Sequence seq = DOTween.Sequence();
		seq.Append(blackPannel.GetComponent<Image>().DOFade(1,2))
			.AppendCallback(()=>{
				// In the final round the next scene is loaded first, and Next is still called
				// afterwards.
				if (eyeTag == 2) {
					LoadNext();
				}
				mainProcess.Next();
			});
		seq.Play();
	}

	void LoadNext ()
	{
		SceneManager.LoadScene ("Chapter1_2");
	}

	IEnumerator IntervalLoopAlarm ()
	{
		// The loop has no exit of its own; it runs until StopCoroutine in EyeSkipClicked or until
		// this object goes away.
		while (true) {
			AudioManager.instance.PlayEFX (alarmClip, false);
			ShakeAlarm ();
			yield return new WaitForSeconds (alarmInterval);
		}
	}

	void ShakeAlarm ()
	{
		alarm.GetComponent<Animator> ().SetTrigger ("alarm");
		// The animator is switched back to "normal" 1.3 s after each alarm trigger.
		StartCoroutine (MiscUtil.DelaySeconds (1.3f, () => {
			alarm.GetComponent<Animator> ().SetTrigger ("normal");
		}));

	}
}
