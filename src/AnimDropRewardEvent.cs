/*
 * Spawns a named drop reward at a set point of an animator state, subject to a chance roll. The
 * trigger is built in Awake with LoopTrigger and reset on every entry. It is polled on entry and
 * on each update, and each hit calls TrySpawnReward.
 */
using UnityEngine;
using System;

public class AnimDropRewardEvent : StateMachineBehaviour
{
    [Range(0.0f, 1.0f)]
    public float EventTime;
    [Range(0f,1f)]
    public float RewardChance = 1f;
    public string RewardPrefabName = string.Empty;

    public bool LoopTrigger;

    private AnimOneShotTrigger _trigger;
    private BaseAgent _agent;

    void Awake()
    {
        _trigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        if(!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        // Unlike the behaviours that need an agent, this one still fires when no BaseAgent is
        // found.
        if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
        {
            TrySpawnReward(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo,
        int layerIndex)
    {
        if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
        {
            TrySpawnReward(animator);
        }
    }

    void TrySpawnReward(Animator animator)
    {

        bool chance = XMath.ChanceCheck(RewardChance);
        if (chance)
        {
            // The reward spawns at the agent's center when there is an agent, and otherwise at the
            // animator object's position cast to 2D.
            Singleton<RewardManager>.Instance.SpawnDropReward(RewardPrefabName,
                _agent ? _agent.CenterPos : (Vector2)animator.gameObject.transform.position);
        }
    }

}
