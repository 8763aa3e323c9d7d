using System;
using UnityEngine;
using DG.Tweening;
using NGUI_UGUI_Adapter;
using UnityEngine.EventSystems;
using PlayMakerExt;
using TowerExt;

/// <summary>
/// 此组件用于在RectTransform 上的拖拽操作
/// 添加该组件后须为该对象（1）创建一个Image组件充当Touch，（2）　添加GraphicRaycaster组件
/// </summary>
public class SmartDragWithAnchorPosi : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	//是否能够拖动
	public bool canDrag = true;
	//是否拖放成功
	private bool success;
	//要拖动的目标
	public GameObject target;
	//目标拖动时的最小值
	public Vector2 restrictMin;
	//拖动时的最大值
	public Vector2 restrictMax;
	//单片成功最小值
	public Vector2 dropMin;
	//单品拖放成功最大值
	public Vector2 dropMax;
	//拖放成功时目标位置
	public Vector2 destiPosition;
	//是否在拖放失败时还原原来位置
	public bool restorePosiIfFail = true;
	//是否在拖放成功时移到目标位置
	public bool destiPosiIfWin = true;

	public Action successed;
	public GameObject successedFsm;
	public string successedEvent;

	//拖放前的位置
	private Vector3 oriPosi;

	public bool alwaysCanDrag = false;


	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public void OnBeginDrag(PointerEventData data)
	{
		if(!canDrag||success)
			return;
		// Recorded only when a drag may still fail, and restored if the drop misses the drop box.
		oriPosi = target.GetRectTransform().anchoredPosition;
	}

	public void OnDrag(PointerEventData data)
	{
		if(!canDrag)
			return;
		Vector2 worldDelta = data.delta;
		// The pointer delta is passed through target's transform before it is added to
		// anchoredPosition.
		worldDelta = MiscUtil.GetLocalVector2(worldDelta, target.transform);
		Vector3 curPosi = target.GetRectTransform().anchoredPosition3D + new Vector3(worldDelta.x, worldDelta.y);
		// Each axis is kept within restrictMin..restrictMax on every drag step.
		curPosi.x = Mathf.Clamp(curPosi.x, restrictMin.x, restrictMax.x);
		curPosi.y = Mathf.Clamp(curPosi.y, restrictMin.y, restrictMax.y);
		target.GetRectTransform().anchoredPosition = curPosi;
	}

	public void OnEndDrag(PointerEventData data)
	{
		if(!canDrag)
			return;
		//单位位置判断
		if(target.GetRectTransform().anchoredPosition.x >= dropMin.x && 
			target.GetRectTransform().anchoredPosition.x <= dropMax.x &&
			target.GetRectTransform().anchoredPosition.y >= dropMin.y &&
			target.GetRectTransform().anchoredPosition.y <= dropMax.y)
		{
			success = true;
		}
		if(success)
		{
			//拖放成功，放到指定位置
			if(destiPosiIfWin)
				target.GetRectTransform().anchoredPosition = new Vector3(destiPosition.x, destiPosition.y);
			canDrag = false;
			// alwaysCanDrag keeps the panel draggable after a successful drop, and each later drop
			// is judged again from where it began.
			if (alwaysCanDrag) {
				canDrag = true;
				success = false;
			}
			// The C# callback runs before the PlayMaker event is sent.
			if(successed!=null)
			{
				successed();
			}
			if(successedFsm!=null)
			{
				MiscUtil.SendFSMEvent(successedFsm,successedEvent);
			}
		}
		else if(restorePosiIfFail)
		{
			//拖放失败，还原位置
			target.GetRectTransform().anchoredPosition = oriPosi;
		}
	}
}
