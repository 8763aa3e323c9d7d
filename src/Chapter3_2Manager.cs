using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chapter 3-2, the ride. bkgObjects are the background objects scrolling past; each removes
/// itself from the list when it leaves. BikeOK tells the running step "BIKE_OK" once the bike has
/// been flipped.
/// </summary>
public class Chapter3_2Manager : ChapterBaseManager
{
    public List<BkgObject> bkgObjects = new List<BkgObject>();

    new void Awake()
    {
        base.Awake();

        // The background objects under the steps join the list.
        if (steps != null)
        {
            foreach (GameObject step in steps)
            {
                foreach (BkgObject bo in step.GetComponentsInChildren<BkgObject>(true))
                {
                    if (!bkgObjects.Contains(bo))
                        bkgObjects.Add(bo);
                }
            }
        }
    }

    public void BikeOK()
    {
        MiscUtil.SendFSMEvent(GetCurrentStep(), "BIKE_OK");
    }
}
