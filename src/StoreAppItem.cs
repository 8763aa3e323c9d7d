/*
 * One app row in a store list; a click finds the enclosing Step and, if it holds an AppStoreScan2,
 * passes this item to its ItemClicked.
 */
using UnityEngine;

public class StoreAppItem : MonoBehaviour
{
	public UnityEngine.UI.Text noText;
	public UnityEngine.UI.Text titleText;
	public UnityEngine.UI.Text rateCountText;
	public UnityEngine.UI.Image rateStartImage;
	public UnityEngine.UI.Image iconImage;

	public int index;
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	public void Clicked() {
		Step step = MiscUtil.GetStep (gameObject);
		AppStoreScan2 appStoreScan = step.GetComponent<AppStoreScan2> ();
		if (appStoreScan) {
			appStoreScan.ItemClicked (this);
		}

	}
}
