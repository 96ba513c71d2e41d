/*
 * At a set point of an animator state, turns the owning agent toward the closest enemy reported by
 * the battle manager, or away from it when InverseDirection is set. The trigger is reset on entry
 * and polled on entry and on each update.
 */
using UnityEngine;

public class AnimFaceToPlayer : StateMachineBehaviour
{

    [Range(0f, 1f)]
    public float TriggerTime;
    public bool InverseDirection;
    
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
                FaceToEnemy();
            }   
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                FaceToEnemy();
            }
        }
    }

    void FaceToEnemy()
    {
        // The search starts from the agent's feet with a radius of 999 and the agent's side code.
        // Nothing changes when no enemy is returned.
        BaseAgent aggressiveTarget = Singleton<BattleManager2D>.Instance.GetClosestEnemy(_agent.FeetPos, 999f, _agent.SideCode, true, true, null, null);
        if (aggressiveTarget)
        {
            // This is true only when the target's feet are strictly to the right. Equal x counts
            // as left: with both at x=3 the agent faces left, or right if inverted.
            bool truth = aggressiveTarget.FeetPos.x > _agent.FeetPos.x;
            _agent.SetFaceToRight(InverseDirection ? !truth : truth);
        }
    }

}
