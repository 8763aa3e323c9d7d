/*
 * Each frame, and once at Start, places self at the target's world position plus an offset on the
 * chosen axes, leaving the other axes, z included, as they were.
 */
using UnityEngine;

public class SyncPosition : MonoBehaviour
{
	public GameObject target;
	public GameObject self;
	public bool syncX;
	public float xDiff;
	public bool syncY;
	public float yDiff;


	// Use this for initialization
	void Start()
	{
		SyncPosi();
	}

	// Update is called once per frame
	void Update()
	{
		SyncPosi();
	}

	private void SyncPosi()
	{
		Vector3 selfPosi = self.transform.position;
		if(syncX)
		{
			selfPosi.x = target.transform.position.x + xDiff;
			self.transform.position = selfPosi;
		}
		if(syncY)
		{
			selfPosi.y = target.transform.position.y + yDiff;
			self.transform.position = selfPosi;
		}
	}
}
