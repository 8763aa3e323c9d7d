using UnityEngine;
using System;
using UnityEngine.UI;

public class TimeRefresh : MonoBehaviour
{
	public string format;

	private Text text;
	// Use this for initialization
	void Awake() {
		text = GetComponent<Text>();
	}

	void Start()
	{
		RefreshTime();
	}

	// Update is called once per frame
	void Update()
	{
		RefreshTime();
	}

	private void RefreshTime()
	{
		// An empty format is replaced by this default and stored, so later calls skip the check.
		if(string.IsNullOrEmpty(format))
			format = "yyyy/MM/dd  HH:mm";
		string showTimeString = DateTime.Now.ToString(format);
		text.text = showTimeString;
	}
}
