/// <summary>
/// Which facing of the animated object lets an animation effect play; both by default.
/// </summary>
public enum EAnimFxDirectionCondition
{
    BothSide,
    OnlyLeft,
    OnlyRight
}
