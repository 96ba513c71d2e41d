/*
 * Adds a property adjustment to the agent's Properties while the state's normalized time is inside
 * the StartTime to EndTime window, and removes it when the window closes or the state exits. Awake
 * orders the bounds and builds one PropAdjustData from the Inspector fields and the condition
 * group loaded from ConditionDataJson. The first entry that finds an agent wraps that data in a
 * PropAdjust, which is the object added and removed.
 */
using System;
using UnityEngine;

public class AnimPropAdjust : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float StartTime;
    [Range(0f, 1f)]
    public float EndTime = 1f;
    public EAdjustPropType AdjustType = EAdjustPropType.AttackFactor;
    public float AdjustValue = 1f;
    public bool NotStackable = false;
    public AbilityConditionGroup ConditionGroup = new AbilityConditionGroup();

    private AnimIntervalTrigger _trigger;
    private BaseAgent _agent;

    private PropAdjustData _propAdjustData = null;
    private PropAdjust _propAdjust = null;

    /// <summary>
    /// Serialized form of ConditionGroup: SaveConditionGroup writes it, and Awake reads it back
    /// through LoadConditionGroup.
    /// </summary>
    [HideInInspector]
    public string ConditionDataJson;

    void Awake()
    {
        if (StartTime > EndTime)
        {
            XMath.Swap(ref StartTime, ref EndTime);
        }
        _trigger = new AnimIntervalTrigger(StartTime, EndTime);

        _propAdjustData = new PropAdjustData();
        _propAdjustData.AdjustType = AdjustType;
        _propAdjustData.AdjustValue = AdjustValue;
        _propAdjustData.NotStackable = NotStackable;
        // Loading must come before the condition list is read; otherwise the data would carry the
        // Inspector group instead of the saved one.
        LoadConditionGroup();
        _propAdjustData.ConditionDatas = ConditionGroup.AbilityConditionDataList;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();

        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();

            // Built each time the lookup runs, so once the agent is cached, the same PropAdjust is
            // added and removed on every visit.
            _propAdjust = new PropAdjust(_propAdjustData, _agent);
        }
        if (_agent)
        {
            var Trigger = _trigger.Update(animatorStateInfo.normalizedTime);
            if (Trigger != null)
            {
                HandlePropAdust((bool)Trigger);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            var Trigger = _trigger.Update(animatorStateInfo.normalizedTime);
            if (Trigger != null)
            {
                HandlePropAdust((bool)Trigger);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            //必须先停用buff再把它还原
            HandlePropAdust(false);
        }
        _trigger.Reset();
    }

    public void SaveConditionGroup()
    {
        ConditionDataJson = JsonDataItem.ToJsonString(ConditionGroup);
    }

    public void LoadConditionGroup()
    {
        var data = JsonDataItem.FromJsonString<AbilityConditionGroup>(ConditionDataJson);
        // If parsing yields nothing, the Inspector's ConditionGroup stays in place.
        if (data)
        {
            ConditionGroup = data;
        }
    }

    private void HandlePropAdust(bool change)
    {
        if (_agent.Properties != null)
        {
            if (change)
            {
                _agent.Properties.AddPropAdjust(_propAdjust);
            }
            else
            {
                _agent.Properties.RemovePropAdjust(_propAdjust);
            }
        }
    }
}
