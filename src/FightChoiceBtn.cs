using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FightChoiceBtn : MonoBehaviour {

	public GameObject focusAnchor;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Hands the click to RpgFight on the enclosing step, passing this button.
    /// </summary>
    public void Clicked()
    {
        RpgFight fight = MiscUtil.GetStep(gameObject).GetComponent<RpgFight>();
        fight.FightChoiceClicked(this);
    }
}
