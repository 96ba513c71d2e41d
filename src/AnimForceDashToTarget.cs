/*
 * Launches an AI-controlled agent in a forced dash toward its target, or toward the player, at a
 * set point of an animator state. Awake precomputes the start speed when the distance is fixed. On
 * entry the agent and its AI controller are cached, and the trigger is polled on entry and on each
 * update. Each hit measures the vector to the target, shapes it by DashMode, recomputes the speed
 * from the shaped length when the distance is not fixed, and hands speed, falloff, duration and
 * direction to the agent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimForceDashToTarget : StateMachineBehaviour
{
    /// <summary>
    /// These modes shape the dash vector: TwoDirection keeps it as is, Horizontal and Vertical each
    /// zero one axis, and LowerSemicircle clamps any upward part to zero.
    /// </summary>
    public enum EDashMode
    {
        TwoDirection,
        Horizontal,
        Vertical,
        LowerSemicircle
    }

    [Header("仅限AI控制的角色使用!")]
    [Range(0f, 1f)]
    public float StartTime;

    [Tooltip("是否固定移动距离")]
    public bool IsFixedDistance = true;
    public float MoveDistance = 2f;
    public bool Inverse;

    [Range(0f, 4f)]
    public float MoveDuration = 0.5f;
    public EDashMode DashMode;

    public bool FallOff = true;
    public bool SetTargetAsPlayer;
    public bool AlignFaceDirection = true;

    public string BodyPartName = string.Empty;

    private float _startSpeed;

    private AnimOneShotTrigger oneShotTrigger;
    private BaseAgent _agent;
    private AIController _ai;

    void Awake()
    {
        if (IsFixedDistance)
        {
            // With a fixed distance the speed depends only on MoveDistance, MoveDuration and
            // FallOff, so it is computed once here and reused by every dash.
            _startSpeed = XUtil.CalculateForceMoveStartSpeed(MoveDistance, MoveDuration, FallOff);
        }
        oneShotTrigger = new AnimOneShotTrigger(StartTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

        oneShotTrigger.Reset();
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
            // The controller is read only when the agent is first cached. _ai stays null if the
            // controller is not an AIController, and then no dash ever runs.
            _ai = _agent.CurrentController.Target as AIController;

        }
        if (_agent && _ai!=null)
        {
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                ForceDashToTarget();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent && _ai!=null)
        {
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                ForceDashToTarget();

            }
        }
    }

    void ForceDashToTarget()
    {

        // SetTargetAsPlayer with no valid player falls back to the AI target when one exists.
        if ((SetTargetAsPlayer && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid) || _ai.DT.TargetAgent)
        {
            // This repeats the condition above to pick the agent: the player's current agent when
            // requested and valid, otherwise the AI's target.
            BaseAgent targetAgent = (SetTargetAsPlayer && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid)
                ? Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent : _ai.DT.TargetAgent.Target;
            Vector2 distVec = targetAgent.CenterPos - _agent.CenterPos;
            // For a multi-part agent, the vector is measured from whichever listed part lies
            // closest to the target, comparing squared lengths. An unknown part name keeps the
            // center-to-center vector.
            if (!string.IsNullOrEmpty(BodyPartName) && _agent.IsMultiPartMode)
            {
                List<AgentBodyPart> validParts = null;
                if (_agent.ValidBodyParts.TryGetValue(BodyPartName, out validParts))
                {
                    bool first = true;
                    foreach (var bodyPart in validParts)
                    {
                        var diff = targetAgent.CenterPos - (Vector2) bodyPart.CeterPosition;
                        if (first)
                        {
                            distVec = diff;
                            first = false;
                        }
                        else
                        {
                            if (diff.sqrMagnitude < distVec.sqrMagnitude)
                            {
                                distVec = diff;
                            }
                        }
                    }
                }
                
            }

            // This stays 0 in fixed-distance mode and is only used to derive the speed when the
            // distance is not fixed.
            float maxDistance = 0f;

            switch (DashMode)
            {
                case EDashMode.TwoDirection:
                    if (!IsFixedDistance)
                    {
                        maxDistance = distVec.magnitude;
                        _startSpeed = XUtil.CalculateForceMoveStartSpeed(maxDistance, MoveDuration, FallOff);
                    }
                    break;
                case EDashMode.Horizontal:
                    distVec.y = 0f;
                    if (!IsFixedDistance)
                    {
                        maxDistance = Mathf.Abs(distVec.x);
                        _startSpeed = XUtil.CalculateForceMoveStartSpeed(maxDistance, MoveDuration, FallOff);
                    }
                    break;
                case EDashMode.Vertical:
                    distVec.x = 0f;
                    if (!IsFixedDistance)
                    {
                        maxDistance = Mathf.Abs(distVec.y);
                        _startSpeed = XUtil.CalculateForceMoveStartSpeed(maxDistance, MoveDuration, FallOff);
                    }
                    break;
                case EDashMode.LowerSemicircle:
                    // For example, a target up and to the right at (3,2) becomes (3,0), while one
                    // below at (3,-2) is kept, so the dash never rises.
                    if (distVec.y > 0f)
                    {
                        distVec.y = 0f;
                    }
                    if (!IsFixedDistance)
                    {
                        maxDistance = distVec.magnitude;
                        _startSpeed = XUtil.CalculateForceMoveStartSpeed(maxDistance, MoveDuration, FallOff);
                    }
                    break;
            }
            // Inverse flips the vector after shaping and after the speed is derived, so the agent
            // dashes away from the target at the same speed.
            distVec = Inverse ? -distVec: distVec;
            _agent.OnAnimForceMove(_startSpeed, FallOff, MoveDuration, distVec);
            // A purely vertical dash leaves facing unchanged because its x is zero.
            if (AlignFaceDirection && distVec.x !=0)
            {
                _agent.SetFaceToRight(distVec.x > 0);
            }
        }
    }
};
