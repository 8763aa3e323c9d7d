/*
 * Lets the player drag a second disc horizontally onto discAnchor. A drop at most 10 units right
 * of the anchor plays a sound, snaps the disc onto the anchor, disables dragging and sends
 * DISC_2_PUT_IN to the owning step's FSM. Any other drop returns the disc to where that drag
 * began. ResetPivot centers the object's pivot through MiscUtil.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using HutongGames.PlayMaker;

public class Disc2DragScript : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler,IEndDragHandler {

	public bool canDrag;
	private bool success;
	public GameObject discAnchor;
	public AudioClip discPutClip;
	private Vector3 oriPosi;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(!canDrag||success)
			return;
		// The position is re-captured at every drag start, so a missed drop returns to the start
		// of that drag, not to a fixed home.
		oriPosi=gameObject.transform.position;
	}

	public void ResetPivot()
	{
		MiscUtil.MySetPivot(gameObject,0.5f,0.5f);
	}

	public void OnDrag(PointerEventData eventData)
	{		
		if(!canDrag||success)
			return;

		//limit
		float deltaX = eventData.delta.x;
		float posiX = gameObject.transform.position.x + deltaX;
		float minPosiX = discAnchor.transform.position.x - 20;
		// x may go up to 20 units left of the anchor and 20 units right of the drag start.
		float maxPosiX = oriPosi.x+20;

		float clampPosiX = Mathf.Clamp (posiX, minPosiX, maxPosiX);
		Vector3 localPosi = gameObject.transform.position;
		localPosi.x = clampPosiX;
		gameObject.transform.position = localPosi; 
	}

	public void OnEndDrag(PointerEventData eventData)
	{		
		if(!canDrag||success)
			return;
	
		float detectPx = discAnchor.transform.position.x;

		float threshold = detectPx+10;
		float curX = gameObject.transform.position.x;
		// The check is inclusive: with the anchor at 100, a drop at x = 110 still counts.
		if(curX <= threshold)
		{
			success=true;
			canDrag = false;
		}
		else
		{
			success=false;
			canDrag=true;
		}

		if (success) {
			AudioManager.instance.PlayEFX (discPutClip, false);
			gameObject.transform.position = discAnchor.transform.position;
			MiscUtil.SendFSMEvent ((MonoBehaviour)MiscUtil.GetStep (gameObject), "DISC_2_PUT_IN");
		} 
		else
		{
			gameObject.transform.position = oriPosi;
		}
	}
}
