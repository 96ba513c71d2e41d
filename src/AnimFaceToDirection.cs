/*
 * Turns the owning agent to a fixed facing at a set point of an animator state: right when
 * FaceToRight is set, left otherwise. It uses a trigger that is reset on entry and polled on entry
 * and on each update.
 */
using UnityEngine;

public class AnimFaceToDirection : StateMachineBehaviour
{
    [Range(0.0f, 1.0f)]
    public float TriggerTime;
    public bool FaceToRight = true;
    
    private AnimOneShotTrigger _trigger;
    private BaseAgent _agent;

    void Awake()
    {
        _trigger = new AnimOneShotTrigger(TriggerTime);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        
        _trigger.Reset();
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                FaceToDirection();
            }                      
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // If no agent was found on entry, updates never turn anything.
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                FaceToDirection();
            }
        }
    }

    void FaceToDirection()
    {
        _agent.SetFaceToRight(FaceToRight);
    }

}
