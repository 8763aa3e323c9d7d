/// <summary>
/// Chapter 3-3, the heart meter shared by CuteCloudScript and BucketRollScript. The five clouds
/// bring effectedCount from 0 to 5; the buckets start it at 5 and add one a tap, six buckets and
/// the one in the head, so it ends at 12, the full meter.
/// </summary>
public class Chapter3_3Manager : ChapterBaseManager
{
    public int MAX_EFFECT_COUNT = 12;

    public int effectedCount;

    /// <summary>
    /// The meter's whole percentage now.
    /// </summary>
    public int GetCurPer()
    {
        return GetPerByCount(effectedCount);
    }

    /// <summary>
    /// The whole percentage for a count, e.g. 5 of 12 gives 42.
    /// </summary>
    public int GetPerByCount(int count)
    {
        return (int)System.Math.Round(count * 100.0 / MAX_EFFECT_COUNT, System.MidpointRounding.AwayFromZero);
    }
}
