/*
 * Lets the player drag a disc horizontally toward a recycle object, shrinking it as it nears.
 * Dropping it less than 10 units right of the recycle x locks the disc and sends MOVED_TO_RECYCLE
 * to the owning step's FSM. Any other drop plays a sound and snaps the disc back to its home
 * position and size. canDrag and success gate all three handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using HutongGames.PlayMaker;

public class Disc1DragScript : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler,IEndDragHandler {

	public bool canDrag;
	private bool success;
	public GameObject recycle;
	private Vector3 oriPosi;
	public AudioClip discPutClip;
	private float oriScale;

	// Use this for initialization
	void Start () {
		// The home position is captured once. It bounds the drag on the right and is the target of
		// a reset.
		oriPosi = gameObject.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(!canDrag||success)
			return;
		// Scale is read at each drag start, so it relies on OnEndDrag having restored the full
		// scale after a miss.
		oriScale=gameObject.transform.localScale.x;
	}

	public void OnDrag(PointerEventData eventData)
	{		
		if(!canDrag||success)
			return;

		float deltaX = eventData.delta.x;
		float posiX = gameObject.transform.position.x + deltaX;
		float maxPosiX = oriPosi.x+30;
		float minPosiX = recycle.transform.position.x;

		// x stays between the recycle object's x and 30 units right of home.
		float clampPosiX = Mathf.Clamp (posiX, minPosiX, maxPosiX);
		float minScale = oriScale*0.1f;
		float maxScale = oriScale;
		// Shrinking starts one third of the way from home to the recycle x. Past that point, scale
		// falls linearly to 10% at the recycle x. Example: home 300 and recycle 0 put the midpoint
		// at 200, and x = 100 gives 0.9/200·100 + 0.1 = 0.55 of the original scale.
		float middlePosiX =  oriPosi.x-(oriPosi.x-minPosiX)/3;
		float middleScale = oriScale;
		if (clampPosiX < middlePosiX) {
			middleScale = (maxScale - minScale) / (middlePosiX - minPosiX) * (clampPosiX - minPosiX) + minScale;
		} 
		middleScale = Mathf.Min (middleScale, oriScale);
		gameObject.transform.localScale = new Vector3 (middleScale, middleScale, middleScale);

		Vector3 localPosi = gameObject.transform.position;
		localPosi.x = clampPosiX;
		gameObject.transform.position = localPosi; 
	}

	public void OnEndDrag(PointerEventData eventData)
	{		
		if(!canDrag||success)
			return;

		float detectPx = recycle.transform.position.x;

		// The check is strict: with recycle at 50, a drop at x = 59 succeeds and one at 60 does
		// not.
		float threshold = detectPx + 10;
		float curX = gameObject.transform.position.x;
		if(curX < threshold)
		{
			success=true;
			canDrag = false;
		}
		else
		{
			success=false;
			canDrag=true;
		}

		if (success) 
		{
			MiscUtil.SendFSMEvent((MonoBehaviour)MiscUtil.GetStep(gameObject),"MOVED_TO_RECYCLE");
		}
		else
		{
			// On a miss, both position and scale go back to the values captured at Start and drag
			// begin.
			AudioManager.instance.PlayEFX (discPutClip, false);
			gameObject.transform.position = oriPosi;
			gameObject.transform.localScale = new Vector3 (oriScale,oriScale,oriScale);
		}

	}
}
