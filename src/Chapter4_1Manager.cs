using UnityEngine;

/// <summary>
/// Chapter 4-1, the painting. When the stylus is set back on the record, the good music plays.
/// The bell is shown through the base's ShowBell.
/// </summary>
public class Chapter4_1Manager : ChapterBaseManager
{
    public AudioClip goodBGM;

    public void PlayGoodBGM()
    {
        AudioManager.instance.PlayBGM(goodBGM);
        AudioManager.instance.musicSource.loop = true;
    }
}
