using UnityEngine;
/// <summary>
/// Values are implicit, 0 to 4. Append new records so stored numbers stay the same.
/// </summary>
public enum EBattleRecord
{
    /// <summary>
    /// 濒死闪避
    /// </summary>
    DyingEvade,
    /// <summary>
    /// 闪避反击
    /// </summary>
    EvadeStrike,
    /// <summary>
    /// 濒死反击
    /// </summary>
    DyingBlock,
    /// <summary>   
    /// 格挡攻击
    /// </summary>
    BlockAttack,
    /// <summary>
    /// 格挡弹道
    /// </summary>
    BlockBullet
}
