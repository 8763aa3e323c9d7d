using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the string of stringID as the button's label: the Text on the button or on a child.
/// </summary>
public class LocalizeButton : MonoBehaviour {

	public string stringID;

	// Use this for initialization
	void Start()
	{
		DoLocalize();
	}

	public void DoLocalize()
	{
		Text label = GetComponentInChildren<Text>(true);
		if (label == null || string.IsNullOrEmpty(stringID))
			return;
		label.text = LocalizeManger.GetString(stringID);
	}
}
