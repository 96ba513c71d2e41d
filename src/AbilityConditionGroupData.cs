/*
 * Serializable condition settings that the condition models read through SrcData.
 * AbilityCondition.Factory matches each class here to its model by concrete type. Each class
 * carries only the fields its check reads, with field defaults a fresh entry starts from.
 * AbilityConditionGroup just bundles a list of such entries.
 */
using System.Collections.Generic;

[System.Serializable]
public class AbilityConditionGroup : JsonDataItem
{
    /// <summary>
    /// 当前技能触发必须满足的条件
    /// <summary>
    public List<AbilityConditionData> AbilityConditionDataList = new List<AbilityConditionData>();
}

/// <summary>
/// Has no members. Condition lists are typed by it, and Factory tells entries apart only by
/// concrete subclass.
/// </summary>
[System.Serializable]
public abstract class AbilityConditionData : JsonDataItem
{
}

[System.Serializable]
public class ACData_RemainLifePercent : AbilityConditionData
{
    public ECompMode CompMode;
    public float Threshold = 0.5f;
}

[System.Serializable]
public class ACData_RemainEPPercent : AbilityConditionData
{
    public ECompMode CompMode;
    public float Threshold = 0.5f;
}

[System.Serializable]
public class ACData_ChanceRate : AbilityConditionData
{
    /// <summary>
    /// Passed unchanged to XMath.ChanceCheck on every check.
    /// </summary>
    public float Chance = 0.5f;
}

[System.Serializable]
public class ACData_BattleStateRestrict : AbilityConditionData
{
    public bool InBattle = true;
}

[System.Serializable]
public class ACData_CurrentArtifactRemainMana : AbilityConditionData
{
    public ECompMode CompMode;
    /// <summary>
    /// PercentMode switches the model between the artifact's remaining mana percent and its raw
    /// remaining mana, so ManaAmount must be set on the matching scale.
    /// </summary>
    public bool PercentMode = true;
    public float ManaAmount = 1;    // Percent by default
}

[System.Serializable]
public class ACData_HasEnemyInRange : AbilityConditionData
{
    /// <summary>
    /// Radius handed to the battle manager's closest-enemy and closest-body-part searches around
    /// the owner's centre.
    /// </summary>
    public float CheckRadius = 4;
}

[System.Serializable]
public class ACData_CheckAbilityMark : AbilityConditionData
{
    /// <summary>
    /// Redirects the check to the player's current agent instead of the ability owner.
    /// </summary>
    public bool CheckPlayer = false;
    public string MarkName = string.Empty;
    public bool IfHasMark = true;
}

[System.Serializable]
public class ACData_CheckEventMark : AbilityConditionData
{
    public string EventMarkName = string.Empty;
    public int Threshold = 1;
    public ECompMode CompMode = ECompMode.Equal;
}

[System.Serializable]
public class ACData_CheckBuffStackCount : AbilityConditionData
{
    public int BuffId = 0;
    public int Threshold = 0;
    public ECompMode CompMode = ECompMode.Greater;
}

[System.Serializable]
public class ACData_CheckIsNearDeath : AbilityConditionData
{
    public bool IsNearDeath = true;
}

[System.Serializable]
public class ACData_CheckIfObjectExist : AbilityConditionData
{
    public string ObjectTag = string.Empty;
    /// <summary>
    /// Compared with object names both as given and with a (Clone) suffix, among objects carrying
    /// ObjectTag.
    /// </summary>
    public string ObjectName = string.Empty;
}

[System.Serializable]
public class ACData_CheckShieldValidation : AbilityConditionData
{
    /// <summary>
    /// None is matched only by agents without a shield. Valid and Breaked are matched only by
    /// agents that have one.
    /// </summary>
    public enum EShieldValidation
    {
        None,
        Valid,
        Breaked
    }

    public EShieldValidation RequestShieldValidation = EShieldValidation.None;
}

public class ACData_CheckGameDifficulty : AbilityConditionData
{
    public int DifficultyThreshold = 2;
    public ECompMode CompMode = ECompMode.Equal;
}

public class ACData_CheckOwnerFaceDirection : AbilityConditionData
{
    public bool OnlyWhenFacingRight = true;
}

public class ACData_CheckIsRecovered : AbilityConditionData
{
    /// <summary>
    /// Compared with whether a mob's RecoverCount is above zero.
    /// </summary>
    public bool RecoverThreshold = true;
}

/// <summary>
/// 判断角色故事进度
/// </summary>
[System.Serializable]
public class ACData_CheckStoryLevel : AbilityConditionData
{
    /// <summary>
    /// 故事线编号
    /// </summary>
    public int StoryId;
    /// <summary>
    /// 故事线进度
    /// </summary>
    public int StoryLevel;
    /// <summary>
    /// 比较方式
    /// </summary>
    public ECompMode CompMode;
}

/// <summary>
/// 检查主动技能的cd状态
/// </summary>
[System.Serializable]
public class ACData_CheckSkillCooldown : AbilityConditionData
{
    /// <summary>
    /// 技能Id
    /// </summary>
    public int SkillId = -1;
    /// <summary>
    /// 期望的冷却状态
    /// </summary>
    public bool IsCooledThreshold = true;
}
