/*
 * Makes this object a clickable point: hovering shows or hides a shared hand cursor, and a left
 * click while hovered opens an interface for it and switches its collider off until that interface
 * is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class CP_Controller : MonoBehaviour {

	bool mouseover;
	public bool clicked;
	public AudioClip clickedClip;

	void OnMouseOver () {
		if (!GameObject.Find("hand")){
			FThLib.master.showHand(true);
		}
		mouseover = true;
	}
			
	void OnMouseExit () {
		if (GameObject.Find("hand")){
			FThLib.master.showHand(false);
		}
		mouseover = false;
	}

	void Start () {
		transform.position = FThLib.master.setThisZ(transform.position, 0.02f);
		// Renamed so showInterface always receives "CP" as the name.
		gameObject.name = "CP";
		FThLib.master.setLayer("interface", gameObject);
	}
		
	void Update () {
		if (FThLib.master.isFinish() == false){
			//Activate collider after closing interface
			if (FThLib.master.getChildFrom("Interface", gameObject) == null && clicked == false){
				GetComponent<CircleCollider2D>().enabled = true;
			}
			if(Input.GetMouseButtonDown(0) && mouseover){
				// The click sound is skipped while the UI_Exit canvas is enabled, but the
				// interface still opens.
				if (GameObject.Find("UI_Exit").GetComponent<Canvas>().enabled == false){
					AudioManager.instance.PlayEFX(clickedClip, true);
				}
				FThLib.master.showInterface(gameObject.name, gameObject, gameObject.transform);
				GetComponent<CircleCollider2D>().enabled = false;
			}
		}
	}
}
