/*
 * Plain serializable data describing an ability carrier: a name, a list of ability entries, a list
 * of property adjustments and a list of mark names, plus an integer Id exposed through IHasId.
 * PropAdjustData holds one adjustment's type, value and stacking flag, editor-only display fields
 * and its own condition list. AbilityMarkData wraps a single mark name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PropAdjustData : JsonDataItem
{
    /// <summary>
    /// 设置1：编辑器显示下是否收缩
    /// </summary>
    public bool IsCollapsed = false;
    /// <summary>
    /// 选择类型：状态抗性
    /// </summary>
    public bool IsChangingResist = false;
    /// <summary>
    /// 调整属性类型
    /// </summary>
    public EAdjustPropType AdjustType;
    /// <summary>
    /// 状态类型
    /// </summary>
    public EBuffState StateResistType;
    /// <summary>
    /// 调整属性值
    /// </summary>
    public float AdjustValue = 0;
    /// <summary>
    /// 不可叠加
    /// </summary>
    public bool NotStackable = false;
    /// <summary>
    /// 在编辑器内显示调整属性的说明
    /// </summary>
    public string DescriptionInEditor = string.Empty;

    /// <summary>
    /// Uses the same AbilityConditionData type that AbilityCondition.Factory turns into runtime
    /// checks.
    /// </summary>
    public List<AbilityConditionData> ConditionDatas = new List<AbilityConditionData>();
}

[System.Serializable]
public class AbilityMarkData : JsonDataItem
{
    public string MarkName = string.Empty;
}

/// <summary>
/// 能力（载体）数据，能力使用的关键数据，这些数据会被反序列化成模型，此类只用于构建模型，不用在游戏逻辑中
/// </summary>
[System.Serializable]
public class AbilityCarriorData : JsonDataItem, IHasId
{
    public string Name = string.Empty;

    [SerializeField]
    public List<AbilityData> AbilityDatas = new List<AbilityData>();

    [SerializeField]
    public List<PropAdjustData> PropAdjustDatas = new List<PropAdjustData>();

    [SerializeField]
    public List<AbilityMarkData> AbilityMarks = new List<AbilityMarkData>();

    public int Id { get; set; }
}
