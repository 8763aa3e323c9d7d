using UnityEngine;
using DG.Tweening;
using HutongGames.PlayMaker;

public class Balcony : MonoBehaviour {

	public GameObject window;
	public GameObject anchorForWindow;

	// Use this for initialization
	void Start () {
		CalcAllMoveDistance ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Run once at Start. mvDisX is the world x distance from window to anchor, positive when the
	/// anchor is to the right; later moves are not reflected.
	/// </summary>
	private void CalcAllMoveDistance()
	{
		//mv
		float mvDist = anchorForWindow.transform.position.x-window.transform.position.x;
		PlayMakerFSM fsm = MiscUtil.GetFSMByName (gameObject, "Main");
		fsm.Fsm.GetFsmFloat ("mvDisX").Value = mvDist;
	}

	private void CalcLeaderMv()
	{
	}
}
