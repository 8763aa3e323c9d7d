/// <summary>
/// Chapter 3-4, the rotations. The windmill, tree, bird-and-grass and flying-stone anchors start
/// turned and turn back to rest over the time the lines are read.
/// </summary>
public class Chapter3_4Manager : ChapterBaseManager
{
    /// <summary>
    /// How fast the anchors turn back, in degrees per second.
    /// </summary>
    public float degreesPerSecond = 5f;

    /// <summary>
    /// The angle an anchor starts off by, so that turning back at degreesPerSecond over dt seconds
    /// lands it at rest. E.g. 9 s gives 45 degrees.
    /// </summary>
    public float GetInitRt(float dt)
    {
        return dt * degreesPerSecond;
    }
}
