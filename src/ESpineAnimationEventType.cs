/// <summary>
/// The Spine animation state events a track entry is reported with.
/// </summary>
public enum ESpineAnimationEventType
{
    Start,
    Interrupt,
    End,
    Dispose,
    Complete
}
