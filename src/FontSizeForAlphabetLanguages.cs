using UnityEngine;

public class FontSizeForAlphabetLanguages : MonoBehaviour {
    public int fontSize = 20;
	
    // Use this for initialization
    void Start () {
        // Only non-wide-Chinese languages get the override; otherwise the scene font size stays.
        if (!LocalizeManger.IsWideChineseArea())
        {
            GetComponent<UnityEngine.UI.Text>().fontSize = fontSize;
        }
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
