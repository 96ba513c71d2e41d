/// <summary>
/// Buff states a character can carry; None (0) is the default.
/// </summary>
public enum EBuffState
{
    None,
    Frozen,
    Poisoned,
    Miasma,
    Injury,
    Cold,
    Seal,
    Debuff,
    Story
}
