/*
 * Forwards a UI pointer click, while isWorking is true, to an FSM event on fsmGameObject (via
 * MiscUtil.SendFSMEvent), to the clickEvent UnityEvent with this component as argument, and to an
 * AudioManager sound effect. Nothing in this class sets isWorking back to true after StopWorking.
 */
using UnityEngine;
using DigitalRuby;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using HoloToolkit.Unity.InputModule;
using LS;

public class Click : MonoBehaviour, IPointerClickHandler {
    [Serializable]
    public class ClickAction : UnityEvent<Click> { }
    public GameObject fsmGameObject;
    public string fsmEventName;
    public ClickAction clickEvent;
    public AudioClip clickClip;


    public bool isWorking = true;
	void Start () {
    }
	
	void Update () {
    }

    public void StopWorking()
    {
        isWorking = false;
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isWorking)
            return;

        if (fsmGameObject != null)
            MiscUtil.SendFSMEvent(fsmGameObject, fsmEventName);

        clickEvent.Invoke(this);



        if (clickClip)
        {
            AudioManager.instance.PlayEFX(clickClip, true);
        }
    }
}
