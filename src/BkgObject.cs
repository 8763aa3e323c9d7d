/*
 * Moves a background piece through SpeedObject's Update and destroys it, removing it from the
 * manager's list, once its left edge lies more than one bkgLayer width beyond the layer's right
 * edge.
 */
using UnityEngine;

public class BkgObject : SpeedObject {


	public GameObject bkgLayer;
	public Chapter3_2Manager manager;

	void Start () {
	
	}

	void Update () {
		base.Update();
		CheckIfNeedDestroySelf();
	}

	void CheckIfNeedDestroySelf(){
		if (bkgLayer == null) {
			return ;
		}
		if (transform.localPosition.x + MiscUtil.GetRectTransform(gameObject).rect.xMin 
			> MiscUtil.GetRectTransform(bkgLayer).rect.xMax + MiscUtil.GetRectTransform(bkgLayer).rect.width
		) {
			manager.bkgObjects.Remove(this);
			Destroy(gameObject);
		}
	}

}
