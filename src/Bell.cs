using UnityEngine;

/// <summary>
/// The GUI's bell. ChapterBaseManager and Step find it in the GUI canvas.
/// </summary>
public class Bell : MonoBehaviour {

	public void Show(bool show)
	{
		gameObject.SetActive(show);
	}
}
