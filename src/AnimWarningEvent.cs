/*
 * When the state reaches EventTime, once per entry or once per loop with LoopTrigger, plays the
 * WarningFxId effect attached to the player agent if the player is within DetectRadius of the
 * animator's position.
 */
using UnityEngine;

public class AnimWarningEvent : StateMachineBehaviour
{
    [Range(0, 1)]
    public float EventTime;

    public bool LoopTrigger;


    public int WarningFxId = -1;

    [Range(0, 30)]
    public float DetectRadius = 3.0f;

    public Vector2 FxOffset;

    AnimOneShotTrigger _trigger;

    public void Awake()
    {
        _trigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
        {
            TryWarning(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
        {
            TryWarning(animator);
        }
    }

    void TryWarning(Animator animator)
    {
        if(Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
        {
            BaseAgent playerAgent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
            // Compares squared distances to avoid a square root: radius 3 gives 9, so a player
            // offset by (2, 2), squared 8, is warned, and one at (3, 0), squared 9, is not.
            if ((playerAgent.CenterPos - (Vector2)animator.transform.position).sqrMagnitude < DetectRadius * DetectRadius)
            {
                playerAgent.PlayAttachedFx(WarningFxId, FxOffset);
            }
        }
    }
}
