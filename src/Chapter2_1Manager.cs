using UnityEngine;
using DG.Tweening;

/// <summary>
/// Adds nothing beyond calling the base Start.
/// </summary>
public class Chapter2_1Manager : ChapterBaseManager
{
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
