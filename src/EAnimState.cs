/// <summary>
/// The moments of an animator state that state events report.
/// </summary>
public enum EAnimState
{
    FadeIn,
    Loop,
    FadeOut
}
