/*
 * Drives one character during an event. Active picks the player's current agent or a named NPC or
 * follower, optionally turns it, sets one Animator parameter, and starts moving it toward
 * Destination. When the object has a BaseAgent, the move is handed to GE_Drive with OnFinish as
 * the callback; otherwise DoUpdate steps the transform itself each frame. On that path,
 * TryToFinish ends the event once the move is done and AnimDuration has elapsed. Finishing resets
 * the Animator parameter when ResetAnimParamOnFinish is set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// GE驱动角色
/// </summary>
public class GE_DriveCharacter : GameEvent
{
    public enum EDriveMode
    {
        NoMove,
        GroundMove,
        FlyMove,
    }
    public enum EFaceControl
    {
        NoChange,
        FaceToPlayer,
        BackToPlayer,
        FaceToRight,
        FaceToLeft,
    }
    /// <summary>
    /// Looked up in the Follower or NPC group depending on OperateFollower; ignored when DrivePC is
    /// set.
    /// </summary>
    public string NPCName = string.Empty;
    public bool DrivePC;
    public bool OperateFollower;
    public EFaceControl FaceControl;
    public EParamType ParamType;
    public float ScalarValue;
    public bool BooleanValue;
    public float AnimSpeed = 1.0f;
    /// <summary>
    /// Minimum accumulated deltaTime before TryToFinish lets the event end.
    /// </summary>
    public float AnimDuration = 0.25f;
    public bool ResetAnimParamOnFinish = true;
    public EDriveMode DriveMode;
    public Vector3 Destination;
    public float MoveSpeed = 1.0f;
    /// <summary>
    /// Tolerance passed to XMath.GapInRange: GroundMove compares x only, while FlyMove compares the
    /// whole position.
    /// </summary>
    public float Epsilon = 0.5f;
    public string AnimParamName = string.Empty;

    private GameObject _targetObj;
    private Animator _targetAnimator;
    private BaseAgent _targetAgent;
    private float _animTimer;
    public bool HasReachAnimDuration { get { return _animTimer >= AnimDuration; } }
    /// <summary>
    /// Starts true for NoMove, so only the animation timer then gates finishing.
    /// </summary>
    public bool HasFinishedMove { get; private set; }
    public bool ReadyToFinish { get { return HasReachAnimDuration && HasFinishedMove; } }
    public override bool CouldBePass
    {
        get { return (IsNonBlock && !NeedInteraction) || IsFinished; }
    }
    public override void Active()
    {
        base.Active();
        _targetObj = DrivePC ?
            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.gameObject :
            Singleton<StageManager>.Instance.GetNPCGameObject(NPCName, OperateFollower ? "Follower" : "NPC");
        _animTimer = 0;
        HasFinishedMove = DriveMode == EDriveMode.NoMove;
        if (_targetObj)
       
        {
            _targetAgent = _targetObj.GetComponent<BaseAgent>();
            CtrlFaceDirection(_targetObj);
            _targetAnimator = _targetObj.GetComponent<Animator>();
            SetAnimParam();
            if(_targetAgent)
            {
                if (DriveMode == EDriveMode.NoMove)
                {
                    // With a positive AnimDuration this first check fails, and DoUpdate keeps
                    // calling TryToFinish until the timer passes.
                    TryToFinish();
                }
                else
                {
                    // HasFinishedMove stays false on this path, so TryToFinish in DoUpdate never
                    // ends the event. It ends through the callback, or when the object is
                    // deactivated.
                    _targetAgent.GE_Drive(Destination, MoveSpeed, Epsilon, OnFinish);
                }
            }
        }
        else
        {
            // No target was found, so the event ends immediately.
            OnFinish();
        }
    }
    protected override void DoUpdate(float deltaTime)
    {
        if (_targetObj && !IsFinished)
        {
            // A deactivated target counts as both arrived and timed out, and the event ends at
            // once.
            if (!_targetObj.activeSelf)
            {
                HasFinishedMove = true;
                _animTimer = AnimDuration;
                OnFinish();
                return;
            }

            // The timer advances before any finish check, so this frame's time already counts.
            _animTimer += deltaTime;

            if (_targetAgent)
                TryToFinish();
            else
            {
                var position = _targetObj.transform.position;
                switch (DriveMode)
                {
                    case EDriveMode.NoMove:
                        {
                            TryToFinish();
                        }
                        break;
                    case EDriveMode.GroundMove:
                        {
                            // A zero speed teleports the object to Destination in one step.
                            if (MoveSpeed == 0)
                            {
                                _targetObj.transform.position = Destination;
                                HasFinishedMove = true;
                                TryToFinish();
                            }
                            else
                            {
                                var stepVec = Destination - position;

                                // Zeroing y keeps ground movement from ever changing height; the
                                // direction is then scaled to this frame's step length.
                                var normlizeVec = stepVec;
                                normlizeVec.y = 0;
                                normlizeVec.Normalize();
                                normlizeVec *= MoveSpeed * deltaTime;

                                // Arrival is judged on x alone, and the object stays where it is
                                // rather than snapping to Destination.
                                if (XMath.GapInRange(position.x, Destination.x, Epsilon))
                                {
                                    HasFinishedMove = true;
                                    TryToFinish();
                                }
                                else if (normlizeVec.sqrMagnitude > stepVec.sqrMagnitude)
                                {
                                    // The step is longer than the remaining distance, so it snaps.
                                    // For example, speed 4 and deltaTime 0.1 give a 0.4 step; with
                                    // 0.3 left, the object lands on Destination.
                                    _targetObj.transform.position = Destination;
                                    HasFinishedMove = true;
                                    TryToFinish();
                                }
                                else
                                {
                                    _targetObj.transform.position = position + normlizeVec;
                                }
                            }
                        }
                        break;
                    case EDriveMode.FlyMove:
                        {
                            if (MoveSpeed == 0)
                            {
                                _targetObj.transform.position = Destination;
                                HasFinishedMove = true;
                                TryToFinish();
                            }
                            else
                            {
                                var stepVec = Destination - position;
                                // All three axes are used here, and the step is clamped to the
                                // remaining vector so it lands exactly on Destination.
                                stepVec.Normalize();
                                stepVec *= MoveSpeed * deltaTime;

                                if (stepVec.sqrMagnitude > (Destination - position).sqrMagnitude)
                                    stepVec = Destination - position;

                                _targetObj.transform.position = position + stepVec;

                                // The check runs after moving, so the final step can end the event
                                // in the same frame.
                                if (XMath.GapInRange(_targetObj.transform.position, Destination, Epsilon))
                                {
                                    HasFinishedMove = true;
                                    TryToFinish();
                                }
                            }
                        }
                        break;
                    // Any other mode counts as already arrived.
                    default:
                        {
                            HasFinishedMove = true;
                            TryToFinish();
                        }
                        break;
                }
            }
        }
    }
    private void TryToFinish()
    {
        if (ReadyToFinish)
        {
            OnFinish();
        }
    }
    /// <summary>
    /// 设置动画参数
    /// </summary>
    private void SetAnimParam()
    {
        // Integer parameters reuse ScalarValue truncated toward zero, so 2.9 becomes 2. For
        // Trigger, BooleanValue chooses between setting and resetting.
        if (_targetAnimator)
        {
            switch (ParamType)
            {
                case EParamType.Scalar:
                    _targetAnimator.SetFloat(AnimParamName, ScalarValue);
                    break;
                case EParamType.Integer:
                    _targetAnimator.SetInteger(AnimParamName, (int)ScalarValue);
                    break;
                case EParamType.Bool:
                    _targetAnimator.SetBool(AnimParamName, BooleanValue);
                    break;
                case EParamType.Trigger:
                    if (BooleanValue)
                    {
                        _targetAnimator.SetTrigger(AnimParamName);
                    }
                    else
                    {
                        _targetAnimator.ResetTrigger(AnimParamName);
                    }
                    break;
            }
            // This changes speed for the whole Animator, and ResetAnimParam does not restore it.
            _targetAnimator.speed = AnimSpeed;
        }
    }
    private void ResetAnimParam(bool forceReset = false)
    {
        // forceReset lets ForceFinish clear the parameter even when ResetAnimParamOnFinish is off;
        // each type goes back to 0, false or an unset trigger.
        if (_targetAnimator && (ResetAnimParamOnFinish || forceReset))
        {
            switch (ParamType)
            {
                case EParamType.Scalar:
                    _targetAnimator.SetFloat(AnimParamName, 0);
                    break;
                case EParamType.Integer:
                    _targetAnimator.SetInteger(AnimParamName, 0);
                    break;
                case EParamType.Bool:
                    _targetAnimator.SetBool(AnimParamName, false);
                    break;
                case EParamType.Trigger:
                    _targetAnimator.ResetTrigger(AnimParamName);
                    break;
            }
        }
    }
    protected override void OnFinish()
    {
        ResetAnimParam();
        base.OnFinish();
    }

    public override void ForceFinish()
    {
        // An agent-driven move is stopped through the agent; a self-driven move jumps straight to
        // Destination.
        if (_targetAgent)
        {
            _targetAgent.ForceFinishGEDrive();
        }
        else if (_targetObj && DriveMode != EDriveMode.NoMove)
        {
            _targetObj.transform.position = Destination;
            HasFinishedMove = true;
        }

        ResetAnimParam(true);

        // This calls base.OnFinish instead of the override, so the parameter is not reset a second
        // time.
        base.OnFinish();
    }

    /// <summary>
    /// 控制朝向
    /// </summary>
    private void CtrlFaceDirection(GameObject obj)
    {
        if (obj)
        {
            // Only x positions are compared: the player's FeetPos against the character's
            // transform.
            var playerPos = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.FeetPos.x;
            var charctorPos = obj.transform.position.x;
            var isPlayerInRight = playerPos > charctorPos;

            bool? isFlip = null;

            switch (FaceControl)
            {
                case EFaceControl.NoChange:
                    break;
                case EFaceControl.FaceToPlayer:
                    // Facing toward or away from the player is skipped when the player itself is
                    // driven.
                    if (!DrivePC)
                        isFlip = isPlayerInRight;
                    break;
                case EFaceControl.BackToPlayer:
                    if (!DrivePC)
                        isFlip = !isPlayerInRight;
                    break;
                case EFaceControl.FaceToRight:
                    isFlip = true;
                    break;
                case EFaceControl.FaceToLeft:
                    isFlip = false;
                    break;
            }

            if (isFlip != null)
            {
                // Only the sign of scale.x changes, positive for true and negative for false, and
                // its size is kept; for example, x -2 with FaceToRight becomes 2.
                obj.transform.localScale = new Vector3(Mathf.Abs(obj.transform.localScale.x) * ((bool)isFlip ? 1 : -1), obj.transform.localScale.y, obj.transform.localScale.z);
            }
        }
    }
}
