/*
 * Moves the object's local position each frame by its speed; Stop parks the speed and Restart
 * brings it back.
 */
using UnityEngine;

public class SpeedObject : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	protected void Update()
	{
		// Speeds are units per second: speedX 100 at a 0.02 s frame moves the object 2 units.
		float detX = speedX * Time.deltaTime;
		float dety = speedY * Time.deltaTime;
		Vector3 curPosi = transform.localPosition;
		curPosi.x += detX;
		curPosi.y += dety;
		transform.localPosition = curPosi;
	}

	private float _speedX;

	public float speedX
	{
		get
		{
			return _speedX;
		}
		set
		{
			_speedX = value;
			if(value != 0f)
				stopped = false;
		}
	}

	private float _speedY;

	public float speedY
	{
		get
		{
			return _speedY;
		}
		set
		{
			_speedY = value;
			if(value != 0f)
			    stopped = false;
		}
	}

	private float speedXBeforeStop;
	private float speedYBeforeStop;

	private bool stopped = false;
	/// <summary>
	/// Stop
	/// </summary>
	public void Stop()
	{
		// A second Stop returns here, so the saved speeds are not replaced by the zeros set below.
		if(stopped)
			return;
		stopped = true;
		speedXBeforeStop = speedX;
		speedYBeforeStop = speedY;
		speedX = 0f;
		speedY = 0f;
	}

	/// <summary>
	/// Restarts
	/// </summary>
	public void Restart()
	{
		stopped = false;
		speedX = speedXBeforeStop;
		speedY = speedYBeforeStop;
	}
}
