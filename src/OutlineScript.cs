/*
 * Reports a click to the step's ResignScript with the index of this object's parent among its
 * grandparent's children.
 */
using UnityEngine;

public class OutlineScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        CaclSelfIndex();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Clicked()
    {
        int index = CaclSelfIndex();
        if (index >= 0)
        {
            MiscUtil.GetStep(this.gameObject).gameObject.GetComponent<ResignScript>().OutlineClicked(index);
        }
    }

    private int CaclSelfIndex()
    {   
        int totalCount = this.transform.parent.parent.childCount;
        for (int i = 0; i < totalCount; i++)
        {
            Transform trans = this.transform.parent.parent.GetChild(i);
            if (trans == this.transform.parent)
            {
                return i;
            }
        }
        // The parent was not found; Clicked ignores -1.
        return -1;
    }
}
