/*
 * On entry and on every update, feeds the agent a Z offset read from OffsetCurve, keyed by the
 * state's fullPathHash. On exit, it asks the agent to remove the offset for that key.
 */
using UnityEngine;

public class AnimOffsetPosZ : StateMachineBehaviour
{
    public AnimationCurve OffsetCurve;

    private BaseAgent _agent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        DoOffset(animator, animatorStateInfo, layerIndex);
    }
    
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        DoOffset(animator, animatorStateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            _agent.OnAnimRemoveOffsetPosZ(animatorStateInfo.fullPathHash);
        }
    }

    private void DoOffset(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            // The curve is sampled at XMath.GetDicimalPart of normalizedTime rather than the raw
            // value, which goes past 1 after the first loop.
            float animationTime = XMath.GetDicimalPart(animatorStateInfo.normalizedTime);
            float offset = OffsetCurve.Evaluate(animationTime);
            _agent.OnAnimOffsetPosZ(animatorStateInfo.fullPathHash, offset);
        }
    }
}
