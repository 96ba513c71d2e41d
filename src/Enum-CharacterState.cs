/// <summary>
/// Side codes and motion types, each numbered from 0 in declaration order.
/// </summary>
public enum ESideCode
{
    Player,
    Monster,
    Neutral
}

public enum EMotionType
{
    LockDirection,
    KeepHeight,
    Invicible,
    Defencing,
    ForbidenDecision,
    Blocking,
    Dizzy,
    Weaking,
    StandOnEdge
}
