using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class Cloud : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Forwards the tap to CuteCloudScript on the owning step. The zzz starts from this cloud's
	/// second child.
	/// </summary>
	public void ReportClicked(){
		Step step = MiscUtil.GetStep (gameObject);
		CuteCloudScript ccs = step.GetComponent<CuteCloudScript> ();
		ccs.CloudClicked (gameObject);
	}
}
