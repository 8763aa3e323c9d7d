using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 在aimY对应坐标之上创建文本
/// </summary>
public class EndText : MonoBehaviour {

	// Use this for initialization
	void Start() {

	}

	public void CalcDestinationY() {
		var text = this.GetComponent<Text>();
		var step = MiscUtil.GetStep(gameObject);
		// Text height plus 10 plus half the step's height. 40 + 10 + 100/2 = 100 is written to the
		// FSM's "y".
		var t = text.preferredHeight + 10 + MiscUtil.GetRectTransform(step.gameObject).rect.height / 2;
		MiscUtil.GetFSMByName(gameObject, "FSM").Fsm.GetFsmFloat("y").Value = t;
	}

	// Update is called once per frame
	void Update() {

	}

	public void ReportTextFinished() {
		// EndText是Step对象的子对象。这里是为了让整个chapter知道STEP说完了，所以报给Step
		var the1Step = MiscUtil.GetStep(gameObject);
		MiscUtil.SendFSMEvent(the1Step, "TEXT_FINISHED");
	}

}
