/*
 * Pushes the owning agent left or right at a set point of an animator state, and can cut the move
 * short at the first enemy in the way. The trigger is reset on entry and polled on entry and on
 * each update, and each hit runs DoForceMove. DoForceMove picks the direction and computes the
 * start speed from MoveDistance. When an enemy blocks the path, it uses the shorter gap instead,
 * then hands the speed to the agent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimForceMoveEvent : StateMachineBehaviour
{
    public enum EMoveDirection
    {
        MoveForward,
        MoveBack,
        MoveAsHoriCmd
    }

    [Range(0f, 1f)]
    public float StartTime;

    public float MoveDistance = 2f;
    public bool InvertFaceDirection;

    [Range(0f, 4f)]
    public float MoveDuration = 0.5f;

    public EMoveDirection MoveDirMode;

    public bool FallOff = true;

    public bool ForceAlginFaceDirection;
    public bool StopWhenMeetFirstEnemey;
    public float DistanceKeep;
    public float MinMoveDistance;

    public string BodyPartName = string.Empty;
    private float _startSpeed;

    private AnimOneShotTrigger oneShotTrigger;

    private BaseAgent _agent;

    void Awake()
    {
        // Negative DistanceKeep and MinMoveDistance are clamped to zero here, before any move uses
        // them.
        DistanceKeep = Mathf.Max(0f, DistanceKeep);
        MinMoveDistance = Mathf.Max(0f, MinMoveDistance);
        oneShotTrigger = new AnimOneShotTrigger(StartTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

        oneShotTrigger.Reset();
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();

        }
        if (_agent)
        {
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                DoForceMove(animator);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            if (oneShotTrigger.Update(animatorStateInfo.normalizedTime)!=null)            
            {

                DoForceMove(animator);
            }
        }
    }

    void DoForceMove(Animator anim)
    {
        // An animator bool named stopByEvent cancels the move entirely.
        if(anim.GetBool("stopByEvent"))
        {
            return;
        }
        // Facing flips first, so MoveForward and MoveBack are judged against the new facing.
        if (InvertFaceDirection)
        {
            _agent.SetFaceToRight(!_agent.IsFacingRight);
        }
        bool moveToRight = IsMovingToRight(_agent);
        _startSpeed = XUtil.CalculateForceMoveStartSpeed(MoveDistance, MoveDuration, FallOff);
        if (StopWhenMeetFirstEnemey)
        {
            // The search runs from the agent's center in its current facing, using MoveDistance
            // plus DistanceKeep and the agent's box height, and only counts enemies whose
            // CanStopForceMove is true.
            BaseAgent firstEnemy = Singleton<BattleManager2D>.Instance.GetClosestEnemy(_agent.CenterPos, _agent.IsFacingRight, MoveDistance + DistanceKeep, _agent.ValidBoxSize.y, _agent.SideCode,
                true, true, true, null, ag => ag.CanStopForceMove);
            if (firstEnemy)
            {
                // This is the horizontal gap between feet. With a named body part on a multi-part
                // agent, the smallest gap from any listed part replaces it.
                float dynamicMove = Mathf.Abs(firstEnemy.FeetPos.x - _agent.FeetPos.x);
                List<AgentBodyPart> validParts = null;
                if (!string.IsNullOrEmpty(BodyPartName) && _agent.IsMultiPartMode
                    && _agent.ValidBodyParts.TryGetValue(BodyPartName, out validParts))
                {
                    bool first = true;
                    foreach (var bodyPart in validParts)
                    {
                        var diff = Mathf.Abs(firstEnemy.FeetPos.x - bodyPart.CeterPosition.x);
                        if (first)
                        {
                            dynamicMove = diff;
                            first = false;
                        }
                        else
                        {
                            if (diff < dynamicMove)
                            {
                                dynamicMove = diff;
                            }
                        }
                    }
                }
                // For example, with DistanceKeep 1 and MinMoveDistance 0.5, a gap of 3 moves 2,
                // while a gap of 1.2 gives 0.2, which is raised to 0.5.
                float actualMove = Mathf.Max(MinMoveDistance, dynamicMove - DistanceKeep);
                _startSpeed = XUtil.CalculateForceMoveStartSpeed(actualMove, MoveDuration, FallOff);
            }
        }
        _agent.OnAnimForceMove(_startSpeed, FallOff, MoveDuration, moveToRight);

        if (ForceAlginFaceDirection)
        {
            _agent.SetFaceToRight(moveToRight);
        }
    }

    /// <summary>
    /// MoveAsHoriCmd follows the sign of the agent's horizontal command and falls back to facing
    /// when the command is zero.
    /// </summary>
    private bool IsMovingToRight(BaseAgent agent)
    {
        bool moveToRight = true;
        switch (MoveDirMode)
        {
            case EMoveDirection.MoveForward:
                moveToRight = _agent.IsFacingRight;
                break;
            case EMoveDirection.MoveBack:
                moveToRight = !_agent.IsFacingRight;
                break;
            case EMoveDirection.MoveAsHoriCmd:
                if (_agent.HorizonCmd == 0)
                {
                    moveToRight = _agent.IsFacingRight;
                }
                else
                {
                    moveToRight = _agent.HorizonCmd > 0;
                }
                break;
        }
        return moveToRight;
    }
}
