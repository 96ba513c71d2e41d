/*
 * Asks the BaseAgent on the animator's object to handle removal of the parameter named ParamName
 * once the trigger built from EventTime returns a value. Awake builds the trigger. OnStateEnter
 * resets it and caches the agent. OnStateEnter and OnStateUpdate both feed the state's normalized
 * time into the trigger and call RemoveParamHandler whenever it reports a value.
 */
using System;
using UnityEngine;

// 删掉Animator的参数，为了防止从idle走到attack1的时候，上一次循环残留的hitted还开着（经常会发生，特别是勇士）
public class AnimRemoveParamHandlerEvent : StateMachineBehaviour
{
    public string ParamName;

    private AnimOneShotTrigger _trigger;
    private BaseAgent _agent;

    [Range(0, 1)]
    public float EventTime = 0.75f;

    private void Awake()
    {
        _trigger = new AnimOneShotTrigger(EventTime, false);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The reset comes before the agent lookup, so each entry starts the trigger fresh even if
        // no agent is found.
        _trigger.Reset();
        if (!_agent)
            _agent = animator.GetComponent<BaseAgent>();

        if (_agent)
        {
            // Enter also polls, so the event can fire on the entering frame and not only from
            // OnStateUpdate.
            bool? shouldTrigger = _trigger.Update(animatorStateInfo.normalizedTime);
            if (shouldTrigger.HasValue)
            {
                this.RemoveParamHandler();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // When no agent was found on enter, updates do nothing.
        if (_agent)
        {
            bool? shouldTrigger = _trigger.Update(animatorStateInfo.normalizedTime);
            if (shouldTrigger.HasValue)
            {
                this.RemoveParamHandler();
            }
        }
    }

    //===================================================================
    // private routine
    //===================================================================

    private void RemoveParamHandler()
    {
        _agent.OnAnimRemoveParamHandler(this.ParamName);
    }
}
