/// <summary>
/// Level modes and time attack modes, each defaulting to None (0).
/// </summary>
public enum ELevelMode
{
    None,
    Normal,
    Instance,
    TimaAttack,
    Exercise
}
public enum ETimeAttackMode
{
    None,
    LYCBoss,
    XHXBoss,
    AllBoss
}
