using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HutongGames.PlayMaker;

/// <summary>
/// Handles the slingshot drag. Once the pull is more than 40 local units from the press point, it
/// enters aiming: it shows the indicator plus the current side's aim frame and eye, and the pull
/// angle then turns the indicator. Releasing while aiming passes the clamped angle to
/// SlingshotScript.LaunchStone and disables dragging until the manager turns it back on. A shorter
/// drag only restores the default sprite.
/// </summary>
public class SlingShotDragScript : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler,IEndDragHandler {

	public Sprite defaultSprite;
	public Sprite aimSprite;
	public Sprite releasedSprite;
	public bool isToLeft = true;
	public bool canDrag = true;

	public GameObject player;
	public GameObject indicator;
	public GameObject leftAimFrame;
	public GameObject rightAimFrame;
	public GameObject rotAnchor;

	private bool success;
	private bool defaultMode = true;
	private bool aimMode;

	public SlingshotScript managerScript;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnBeginDrag(PointerEventData data)
	{
		if(!canDrag||success)
			return;
	}
		
	public void OnDrag(PointerEventData data)
	{
		if(!canDrag||success)
			return;
		// The offset is from the press point, not a per-frame delta, so the angle reflects the
		// whole pull.
		Vector2 uguiPos = data.position-data.pressPosition;
		Vector2 localPos = MiscUtil.GetLocalVector2( uguiPos,this.transform);
		//1mode
		if(defaultMode)
		{
			// The 40-unit threshold is measured in this object's local space after conversion.
			if(localPos.magnitude>40)
			{
				Image img = player.GetComponent<Image>();
				img.sprite = aimSprite;
				img.SetNativeSize();
				indicator.SetActive(true);
				indicator.transform.position = rotAnchor.transform.position;
				if(isToLeft)
				{
					leftAimFrame.SetActive(true);
					managerScript.leftEye.GetComponent<Image>().sprite = managerScript.cuteOutsiderEye;
				}
				else
				{
					rightAimFrame.SetActive(true);
					managerScript.rightEye.GetComponent<Image>().sprite = managerScript.cuteOutsiderEye;
				}
				aimMode=true;

			}
		}

		//2mode
		if(aimMode)
		{
			// Atan2 gives the pull angle in degrees from -180 to 180. For example, a pull straight
			// left gives 180.
			float rad = Mathf.Atan2(uguiPos.y,uguiPos.x);
			float deg = 180/Mathf.PI*rad;
			Debug.Log("rawDeg"+deg);
			deg = ClampDeg(deg);
			indicator.transform.localRotation=Quaternion.Euler(0,0,deg);

		}
	}

	/// <summary>
	/// The left side clamps to ±80. The right side pushes any angle between -100 and 100 out to
	/// ±100, leaving only the bands 100 to 180 and -100 to -180. For example, 30 becomes 100, -50
	/// becomes -100 and 150 is kept.
	/// </summary>
	public float ClampDeg(float deg)
	{
		float retDeg = deg;
		if(isToLeft)
			retDeg = Mathf.Clamp(deg,-80,80);
		else
		{
			if(deg>=0&&deg<100)
				retDeg=100;
			else if(deg<0&&deg>-100)
				retDeg=-100;
		}

		return retDeg;
	}
	public void OnEndDrag(PointerEventData data)
	{
		Vector2 uguiPos = data.position-data.pressPosition;

		Image img = player.GetComponent<Image>();
		// This handler does not check canDrag; only aimMode decides whether a stone is launched.
		if (aimMode) 
		{
			img.sprite = releasedSprite;
			img.SetNativeSize();

			float rad = Mathf.Atan2(uguiPos.y, uguiPos.x);
			float deg = 180 / Mathf.PI * rad;
			deg = ClampDeg(deg);

			// It uses the same angle math and clamp as OnDrag, so the launch matches the
			// indicator's last direction.
			managerScript.LaunchStone(deg);
			canDrag = false;
		}
		else
		{
			img.sprite = defaultSprite;
			img.SetNativeSize();
		}
		indicator.SetActive(false);
		// The mode flags reset whatever the outcome, so the next drag starts in default mode
		// again.
		defaultMode=true;
		aimMode=false;
	}

}
