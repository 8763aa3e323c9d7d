/*
 * Makes a desktop icon draggable and openable. A drag moves it with the pointer; on release it is
 * handed to the chapter manager as recycled, or snapped back to where the drag began. The recycle
 * target accepts only VS and VIM icons, and others dropped on it play an error sound. A click
 * opens the icon through the chapter manager, on mobile after one click and elsewhere after two
 * clicks less than half a second apart.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IconScript : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IDeselectHandler {

    public IconType iconType;
    private GameObject recycle;
    private Vector3 oriPosi;
    /// <summary>
    /// Starting at -10 keeps the first click from counting as a double click; resetting to -10
    /// after one makes a third quick click start a new pair.
    /// </summary>
    private float lastClickTime = -10;

    private Chapter2_4Manager chapterManager;

    public enum IconType{
        MY_COMPUTER,
        NETWORK,
        IE,
        RECYCLE,
        VS,
        VIM,
        NOTEPAD,
    }

    // Use this for initialization
    void Awake () {
        recycle = GameObject.Find("Recycle");
        chapterManager = GameObject.FindGameObjectWithTag("ChapterManager").GetComponent<Chapter2_4Manager>();
    }

    void Start()
    {
        oriPosi = this.transform.position;
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    public void OnBeginDrag(PointerEventData data)
    {
        oriPosi = this.transform.position;
        // Moved last among its siblings so it draws above the other icons while dragged.
        this.transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData data)
    {
        Vector3 pose = this.transform.position;
        pose.x += data.delta.x;
        pose.y += data.delta.y;
        this.transform.position = pose;
    }

    public void OnEndDrag(PointerEventData data)
    {
        bool moveToRecycle = false;

        // The recycle icon itself is skipped; a drop counts only when MiscUtil.IsContain(recycle,
        // this) returns true.
        if (recycle != this.gameObject && MiscUtil.IsContain(recycle, this.gameObject))
        {
            if (iconType == IconType.VS || iconType == IconType.VIM)
            {
                moveToRecycle = true;
            }
            else
            {
                AudioManager.instance.PlayEFX("Error",false);
            }
        }

        if (moveToRecycle)
        {
            AudioManager.instance.PlayEFX("RecyclePutIn", false);
            chapterManager.IconDraggedToRecycle(this.gameObject);
        }
        

        if (!moveToRecycle)
        {
            this.transform.position = oriPosi;    
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Button bg = GetComponent<Button>();
        ColorBlock colorBlock = bg.colors;
        colorBlock.highlightedColor = Color.white;
        bg.colors = colorBlock;
    }

    public void OnPointerClick(PointerEventData eventData)
    {  
        Button bg = GetComponent<Button>();
        ColorBlock colorBlock = bg.colors;
        // The gray highlight stays while the icon is selected; OnDeselect sets it back to white.
        colorBlock.highlightedColor = new Color(0.78f,0.78f,0.78f,1);
        bg.colors = colorBlock;

        if (MiscUtil.IsMobilePlatform())
        {
            chapterManager.IconOpen(this.gameObject);
        }
        else
        {
            float now = Time.time;
            if (now - lastClickTime < 0.5f)
            {
                Debug.Log("DoubleClicked:"+now + "  "+ lastClickTime);
                lastClickTime = -10;

                chapterManager.IconOpen(this.gameObject);
            }
            else
            {
                lastClickTime = now;
            }
        }
    }
}
