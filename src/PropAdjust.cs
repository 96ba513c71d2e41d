/*
 * One property modifier built from config data. It turns its condition data into condition
 * objects. It contributes its value, times StackCount unless marked not stackable, but only while
 * every condition passes for its owner.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 屬性調整
/// </summary>
public class PropAdjust
{

    public PropAdjustData SrcData { get; private set; }
    public bool IsChangingResist        { get {return SrcData.IsChangingResist; }}
    public EAdjustPropType AdjustType   { get { return SrcData.AdjustType;  } }
    public EBuffState StateResistType   { get { return SrcData.StateResistType; } }
    public float AdjustValue            { get { return SrcData.AdjustValue;  } }
    public bool NotStackable            { get { return SrcData.NotStackable; } }
    public List<AbilityConditionData> ConditionDatas{get{ return SrcData.ConditionDatas; } }

    public List<AbilityCondition> Conditions { get; private set; }

    public BaseAgent Owner;
    public int StackCount;
    public float TotalAdjustValue
    {
        get
        {
            // Example: value 0.1 with StackCount 3 gives 0.3 when stackable, 0.1 when not, and 0
            // if any condition fails.
            return AreAllConditionsPassed ? (NotStackable? AdjustValue : AdjustValue * StackCount) : 0;
        }
    }

    public bool AreAllConditionsPassed
    {
        get
        {
            bool passed = true;
            // Every condition is checked with no early exit; an empty list passes.
            foreach (var cond in Conditions)
                passed &= cond.Check(Owner);
            return passed;
        }
    }

    public PropAdjust(PropAdjustData data, BaseAgent owner) {
        SrcData = data;
        Owner = owner;
        StackCount = 1;

        BuildUpConditions(data.ConditionDatas);
    }

    void BuildUpConditions(List<AbilityConditionData> acDatas) {
        Conditions = new List<AbilityCondition>();
        foreach (var ac in acDatas) {
            AbilityCondition aCog = AbilityCondition.Factory(ac);
            // Condition data the factory cannot build is skipped.
            if (aCog == null)
                continue;

            Conditions.Add(aCog);
        }
    }
}
