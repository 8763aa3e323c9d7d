using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the string of stringID in the Text on the same object.
/// </summary>
public class LocalizeText : MonoBehaviour {

	public string stringID;

	protected Text text;

	void Awake()
	{
		text = GetComponent<Text>();
	}

	// Use this for initialization
	protected void Start()
	{
		UpdateLocalize();
	}

	/// <summary>
	/// Shows stringID's string again, e.g. after stringID or the language changed. An empty
	/// stringID leaves the text as it is.
	/// </summary>
	public void UpdateLocalize()
	{
		if (text == null)
			text = GetComponent<Text>();
		if (text == null || string.IsNullOrEmpty(stringID))
			return;
		text.text = LocalizeManger.GetString(stringID);
	}
}
