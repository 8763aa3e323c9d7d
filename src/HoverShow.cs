/*
 * Makes the attached Image visible only while the pointer hovers over it. It does this by setting
 * the alpha of its color to 1 or 0 and leaving RGB untouched. It starts hidden. StopWorking hides
 * it and blocks later Show calls, while exit still hides it.
 */
using UnityEngine;
using DigitalRuby;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HoloToolkit.Unity.InputModule;
using LS;

public class HoverShow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    
    // Use this for initialization
    public bool isWorking = true;
    void Start ()
    {
        Hide();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void OnPointerEnter (PointerEventData eventData)
    {
        if (!isWorking)
            return;
        Show();

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Hide();
    }

    void Hide()
    {
        Image a = GetComponent<Image>();
        Color c = a.color;
        c.a = 0;
        a.color = c;
    }
    void Show()
    {
        Image a = GetComponent<Image>();
        Color c = a.color;
        c.a = 1;
        a.color = c;
    }

    public void StopWorking()
    {
        isWorking = false;
        Hide();
    }
}
