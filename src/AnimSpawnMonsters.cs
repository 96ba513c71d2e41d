/*
 * Asks StageManager to force the spawn triggers of TriggerGroup when the trigger built from
 * EventTime and LoopTrigger returns a value. The trigger is polled on enter and on every update.
 * Exit is a fallback: with ForceTriggerOnExit set, the group is forced if the trigger's Triggered
 * flag is still false.
 */
using System;
using UnityEngine;

public class AnimSpawnMonsters : StateMachineBehaviour
{
    [Range(0, 1)]
    public float EventTime;
    [Range(0, 9)]
    public int TriggerGroup;
    public bool LoopTrigger;

    public bool ForceTriggerOnExit = true;

    private AnimOneShotTrigger _trigger;

    private void Awake()
    {
        _trigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();

        bool? shouldTrigger = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldTrigger.HasValue)
        {
            Singleton<StageManager>.Instance.ForceSpawnTriggersByAnimation(this.TriggerGroup);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldTrigger = _trigger.Update(animatorStateInfo.normalizedTime);
        if (shouldTrigger.HasValue)
        {
            Singleton<StageManager>.Instance.ForceSpawnTriggersByAnimation(this.TriggerGroup);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Triggered is read before any reset; the next reset comes from the following
        // OnStateEnter.
        if (ForceTriggerOnExit && !_trigger.Triggered)
        {
            Singleton<StageManager>.Instance.ForceSpawnTriggersByAnimation(this.TriggerGroup);
        }
    }
}
