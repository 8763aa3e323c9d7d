using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Small helpers shared by the chapter scripts. Those that scripts call as x.Method() are
/// extension methods.
/// </summary>
public static class MiscUtil
{
    #region components

    public static RectTransform GetRectTransform(this GameObject go)
    {
        return go.GetComponent<RectTransform>();
    }

    public static RectTransform GetRectTransform(this Component comp)
    {
        return comp.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The FSM on the object whose FsmName matches, or null.
    /// </summary>
    public static PlayMakerFSM GetFSMByName(this GameObject go, string fsmName)
    {
        if (go == null)
            return null;
        foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
        {
            if (fsm.FsmName == fsmName)
                return fsm;
        }
        return null;
    }

    /// <summary>
    /// Sends the event to every FSM on the object.
    /// </summary>
    public static void SendFSMEvent(GameObject go, string eventName)
    {
        if (go == null)
            return;
        foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event(eventName);
        }
    }

    public static void SendFSMEvent(Component comp, string eventName)
    {
        if (comp == null)
            return;
        SendFSMEvent(comp.gameObject, eventName);
    }

    /// <summary>
    /// The Step on the object or on its nearest ancestor, or null.
    /// </summary>
    public static Step GetStep(GameObject go)
    {
        if (go == null)
            return null;
        Transform t = go.transform;
        while (t != null)
        {
            Step step = t.GetComponent<Step>();
            if (step != null)
                return step;
            t = t.parent;
        }
        return null;
    }

    /// <summary>
    /// The T on the step that holds this component.
    /// </summary>
    public static T GetStep<T>(this Component comp) where T : Component
    {
        Step step = GetStep(comp.gameObject);
        if (step == null)
            return null;
        return step.GetComponent<T>();
    }

    public static int MyGetTag(this GameObject go)
    {
        MyTag tag = go.GetComponent<MyTag>();
        if (tag == null)
            return 0;
        return tag.intTag;
    }

    public static void MySetTag(this GameObject go, int value)
    {
        MyTag tag = go.GetComponent<MyTag>();
        if (tag == null)
            tag = go.AddComponent<MyTag>();
        tag.intTag = value;
    }

    #endregion

    #region time

    /// <summary>
    /// For StartCoroutine: waits the seconds, then runs the action.
    /// </summary>
    public static IEnumerator DelaySeconds(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        if (action != null)
            action();
    }

    /// <summary>
    /// Runs the action after the seconds through a DOTween sequence, so no MonoBehaviour is needed.
    /// </summary>
    public static Sequence DelaySeq(float seconds, Action action)
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(seconds);
        seq.AppendCallback(() =>
        {
            if (action != null)
                action();
        });
        return seq;
    }

    #endregion

    #region layout

    /// <summary>
    /// A drag vector (e.g. position - pressPosition) in the transform's local space.
    /// </summary>
    public static Vector2 GetLocalVector2(Vector2 v, Transform t)
    {
        Vector3 local = t.InverseTransformVector(new Vector3(v.x, v.y, 0));
        return new Vector2(local.x, local.y);
    }

    /// <summary>
    /// Anchors and pivot to top centre, bottom centre or centre.
    /// </summary>
    public static void SetAli(RectTransform rt, DIR dir)
    {
        Vector2 p;
        if (dir == DIR.TOP)
            p = new Vector2(0.5f, 1);
        else if (dir == DIR.BOTTOM)
            p = new Vector2(0.5f, 0);
        else if (dir == DIR.CENTER)
            p = new Vector2(0.5f, 0.5f);
        else
            return;
        rt.anchorMin = p;
        rt.anchorMax = p;
        rt.pivot = p;
    }

    public static void SetRealSize(GameObject go, float width, float height)
    {
        go.GetRectTransform().sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// Changes the pivot and moves the object by the same amount, so it stays where it is seen.
    /// </summary>
    public static void MySetPivot(GameObject go, float x, float y)
    {
        RectTransform rt = go.GetRectTransform();
        Vector2 size = rt.rect.size;
        Vector2 oldPivot = rt.pivot;
        Vector3 scale = rt.localScale;
        Vector3 offset = new Vector3((x - oldPivot.x) * size.x * scale.x, (y - oldPivot.y) * size.y * scale.y, 0);
        rt.pivot = new Vector2(x, y);
        rt.localPosition = rt.localPosition + rt.localRotation * offset;
    }

    /// <summary>
    /// Places the object wholly past the layer's left edge with a 10-unit gap.
    /// </summary>
    public static void PutToLeftEdge(GameObject go, GameObject layer)
    {
        RectTransform rect = go.GetRectTransform();
        Vector3 pos = rect.localPosition;
        pos.x = layer.GetRectTransform().rect.xMin - rect.rect.xMax - 10;
        rect.localPosition = pos;
    }

    /// <summary>
    /// True when the item's position, taken into the area's local space, lies inside the area's
    /// rect.
    /// </summary>
    public static bool IsContain(GameObject area, GameObject item)
    {
        RectTransform rt = area.GetRectTransform();
        Vector3 p = rt.InverseTransformPoint(item.transform.position);
        Rect r = rt.rect;
        return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
    }

    /// <summary>
    /// Shows or hides through the object's CanvasGroup, which also takes or gives up clicks.
    /// </summary>
    public static void ShowUI(GameObject go, bool show)
    {
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg == null)
            cg = go.AddComponent<CanvasGroup>();
        cg.alpha = show ? 1 : 0;
        cg.interactable = show;
        cg.blocksRaycasts = show;
    }

    #endregion

    #region misc

    public static bool RandomBool()
    {
        return UnityEngine.Random.Range(0, 2) == 1;
    }

    public static bool IsMobilePlatform()
    {
        return Application.isMobilePlatform;
    }

    /// <summary>
    /// Swaps each clip for the current language's clip of the same name under
    /// Resources/Audio/&lt;language&gt;/, where one exists; otherwise the clip stays.
    /// </summary>
    public static void RefreshAudioToLocal(AudioClip[] clips)
    {
        if (clips == null)
            return;
        string lang = LocalizeManger.getCurrentLanguage().ToString();
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] == null)
                continue;
            AudioClip local = Resources.Load("Audio/" + lang + "/" + clips[i].name, typeof(AudioClip)) as AudioClip;
            if (local != null)
                clips[i] = local;
        }
    }

    #endregion
}
