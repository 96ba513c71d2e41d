/*
 * Drives an Animator parameter, whose value a subclass picks, while the state's progress is inside
 * [StartTime, EndTime] of a loop. ShootEvent gets true on entering the window and false on leaving
 * it or on exiting the state while still inside it.
 */
using UnityEngine;

/// <summary>
/// 用于在动画进行时为Animator设置参数用的状态机脚本
/// </summary>
public abstract class ParameterIntervalEvent : StateMachineBehaviour
{
    [Range(0, 1)]
    public float StartTime = 0;
    [Range(0, 1)]
    public float EndTime = 1.0f;

    public string ParamName = string.Empty;

    AnimIntervalTrigger _trigger;

    void Awake()
    {
        // Reversed times are swapped in place on this instance's fields.
        if (StartTime > EndTime)
        {
            XMath.Swap(ref StartTime, ref EndTime);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger = new AnimIntervalTrigger(StartTime, EndTime);
        bool? valid = _trigger.Update(animatorStateInfo.normalizedTime);
        if (valid.HasValue)
        {
            ShootEvent(animator, valid.Value);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? valid = _trigger.Update(animatorStateInfo.normalizedTime);
        if (valid.HasValue)
        {
            ShootEvent(animator, valid.Value);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Still inside the window means the last call sent true, so false restores the outside
        // value; a 0–1 window stays triggered and always gets this call.
        if(_trigger.Triggered)
        {
            ShootEvent(animator, false);
        }
    }


    protected abstract void ShootEvent(Animator animator, bool valid);
}
