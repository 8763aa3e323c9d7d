using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class Bucket : MonoBehaviour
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
	/// Forwards the tap to BucketRollScript on the owning step, passing this bucket so its sprite
	/// can change.
	/// </summary>
	public void BucketClicked(){
		Step step = MiscUtil.GetStep (gameObject);
		BucketRollScript brs = step.GetComponent<BucketRollScript> ();
		brs.BucketClicked (gameObject);
	}
}
