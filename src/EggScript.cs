/*
 * Forwards egg clicks and hits to the PaintingShow step found through GetStep, and switches off
 * the touch area's Click after a click.
 */
using UnityEngine;

public class EggScript : MonoBehaviour {
    public GameObject blot;
    public GameObject touchArea;

    void Start () {
	
	}
	
	
	void Update () {
	
	}
    public void Clicked() {
        PaintingShow paintStep = this.GetStep<PaintingShow>();
        paintStep.EggClicked(this);
        touchArea.GetComponent<Click>().StopWorking();
    }

    public void ReportHit() {
        PaintingShow paintStep = this.GetStep<PaintingShow>();
        paintStep.EggHit(this);
    }
}
