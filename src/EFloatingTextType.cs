/// <summary>
/// Floating text kinds, numbered 0 to 6 from DamageNumber_Enemy upward.
/// </summary>
public enum EFloatingTextType
{
    DamageNumber_Enemy = 0,
    DamageNumber_Player,
    HealNumber,
    DamageNumber,
    EpRecover,
    EpReduce,
    SoulReward
}
