/*
 * Base for behaviours that change one Animator parameter at TriggerTime of a state, once per entry
 * or once per loop with LoopTrigger; subclasses decide what ShootEvent writes.
 */
using UnityEngine;

public abstract class ParameterEvent : StateMachineBehaviour 
{
    [Range(0, 1)]
    public float TriggerTime;
    public bool LoopTrigger;

    public bool ExitForceTrigger;

    public string ParamName = string.Empty;

    AnimOneShotTrigger _trigger;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // A fresh trigger on each entry takes the place of Reset, and OnStateUpdate relies on this
        // having run first.
        _trigger = new AnimOneShotTrigger(TriggerTime, LoopTrigger);
        if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
        {
            ShootEvent(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
        {
            ShootEvent(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Fires on exit even if the timed shot already happened, and also when the state is left
        // before TriggerTime.
        if (ExitForceTrigger)
        {
            ShootEvent(animator);
        }
    }

    public abstract void ShootEvent(Animator animator);
}
