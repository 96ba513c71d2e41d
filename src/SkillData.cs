using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SkillData : AbilityCarriorData
{
    /// <summary>
    /// 技能在界面上的图标名
    /// </summary>
    public string IconName = string.Empty;
    /// <summary>
    /// 是否在游戏界面的技能图标上显示
    /// </summary>
    public bool ShowIconInHUD;

    /// <summary>
    /// 指定是否为剧情技能
    /// </summary>
    public bool IsStorySkill = false;
    // <summary>
    /// 技能的基础冷却时间，单位为秒
    /// <summary>
    public float Cooldown = 0;

    /// <summary>
    /// 是否风格在简单模式下不必执行本技能
    /// </summary>
    public bool NotForEasy = false;

    /// <summary>
    /// 技能等级提升后会影响到技能的冷却时间
    /// </summary>
    [SerializeField]
    public List<float> ExtraLevelCooldown = new List<float>();

    /// <summary>
    /// 触发事件类型，确定数据会决定技能的响应时机
    /// </summary>
    public ECombatEventType ResponseType = ECombatEventType.SlaughterAttackHit;

    [SerializeField]
    public List<AbilityConditionData> ConditionDatas = new List<AbilityConditionData>();

    // It will return the value according to the actual language setting!
    public int DescriptionLanguageId
    {
        get
        {
            return XUtil.GetSkillDescriptionLanguageId(this.Id);
        }
    }

    public string Description
    {
        get
        {
            return Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(this.DescriptionLanguageId);
        }
    }
}
