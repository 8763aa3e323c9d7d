using UnityEngine;

/// <summary>
/// Chapter 2-6, the producer. ProducerScript keeps the output file it made last here.
/// </summary>
public class Chapter2_6Manager : ChapterBaseManager
{
    [HideInInspector]
    public GameObject currentOutputFile;
}
