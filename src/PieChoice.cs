/*
 * Each frame, keeps a boundary line on the edge of a fill-based pie chart, and reports completion
 * to the enclosing Step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PieChoice : MonoBehaviour {

	public Image upperLayer;
	public GameObject lineR;
	public GameObject lineV;
	public Text textDesc;
	public Text textPlayerChoice;

	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update() {
		UpdateRotations();
	}

	void UpdateRotations() {
		float angle = upperLayer.fillAmount * 360;
		// Half the filled angle sets the line's tilt and its point on a circle of radius 140,
		// converted from degrees to radians for Sin and Cos; for example, fillAmount 0.5 gives
		// angle 180, position (140, 0) and rotation 0.
		lineR.transform.rotation = Quaternion.Euler(0, 0, 90 - angle / 2);

		int R = 140;
		float lineRX = R * Mathf.Sin(angle / 2 * 0.017453292f);
		float lineRY = R * Mathf.Cos(angle / 2 * 0.017453292f);
		lineR.transform.localPosition = new Vector3(lineRX, lineRY, 0);

		lineV.transform.rotation = Quaternion.Euler(0, 0, 0);
	}

	public void ReportPieFinished() {
		// PieChoice是Step对象的子对象。这里是为了让整个chapter知道STEP说完了，所以报给Step
		var the1Step = MiscUtil.GetStep(gameObject);
		MiscUtil.SendFSMEvent(the1Step, "PIE_FINISHED");
	}
}
