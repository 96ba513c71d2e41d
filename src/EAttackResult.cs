/// <summary>
/// What an attack did to its target. Miss is zero: a result tested against 0 means it landed.
/// </summary>
public enum EAttackResult
{
    Miss = 0,
    Hit,
    HitWeakTarget,
    Blocked,
    Defenced
}
