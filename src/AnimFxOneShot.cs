/*
 * Spawns one randomly chosen effect from FxIds when the state's normalized time crosses PlayTime.
 * The effect is either attached to the agent on the same GameObject or placed freely at the
 * animator's root. OnEnable builds the trigger and the set of playing ids. OnStateEnter and
 * OnStateUpdate both feed normalizedTime to the trigger, then gate playing on the facing rule, the
 * ability-mark check and the per-loop rule. Each playing id returned is recorded so OnStateExit
 * can stop them when StopOnExit is set; exit then clears the set and resets the trigger for the
 * next entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimFxOneShot : StateMachineBehaviour
{
    public string FromPart;
    public List<int> FxIds;
    [Range(0f, 1f)]
    public float PlayTime;
    public Vector2 Offset;
    public bool StopOnExit;
    public bool FollowBind;
    public EAnimFxDirectionCondition DirectionCondition;
    public bool DontFlip;
    [Tooltip("必须大于0才有效")]
    public int UniquePlayingId;
    /// <summary>
    /// When false, only the first firing in a state visit plays, because _loopTest then needs
    /// _playedFxId to be empty, and the set is emptied only on exit.
    /// </summary>
    public bool PlayPerLoop = true;
    public bool AnimStopable = true;

    /// <summary>
    /// A non-empty value is checked as an ability mark name on the agent's AbilityMgr, not as an
    /// animator parameter.
    /// </summary>
    [Header("（现已改为检查标记）")] public string SwitchParam = string.Empty;
    /// <summary>
    /// Play is allowed when HasAbilityMark(SwitchParam) equals this value, so setting it to false
    /// inverts the check.
    /// </summary>
    public bool ValidIfParamEquals = true;

    private AnimOneShotTrigger _playTrigger;
    private HashSet<int> _playedFxId;
    private BaseAgent _agent;

    /// <summary>
    /// Starts true and keeps its last value while SwitchParam is empty.
    /// </summary>
    private bool _paramValid = true;
    private bool _loopTest
    {
        get { return _playedFxId.Count == 0 || PlayPerLoop; }
    }



    void OnEnable()
    {
        _playedFxId = new HashSet<int>();
        _playTrigger = new AnimOneShotTrigger(PlayTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The agent is looked up once and cached; a missing agent is looked up again on every
        // entry.
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        UpdateParamValid(animator);

        // The trigger update comes first in the condition, so it advances even when the other
        // tests block play.
        if (_playTrigger.Update(animatorStateInfo.normalizedTime).HasValue &&
            FxIds.Count > 0 && _loopTest && _paramValid)
        {
            PlayFx(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        UpdateParamValid(animator);

        if (_playTrigger.Update(animatorStateInfo.normalizedTime).HasValue &&
            FxIds.Count > 0 && _loopTest && _paramValid)
        {
            PlayFx(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (StopOnExit)
        {
            // With an agent, each id goes to StopAttachedFx; without one, it goes to the FXManager
            // singleton.
            foreach (var pid in _playedFxId)
            {
                if (_agent)
                {
                    _agent.StopAttachedFx(pid);
                }
                else
                {
                    Singleton<FXManager>.Instance.StopFx(pid);                    
                }
            }
        }

        _playedFxId.Clear();
        // Resetting here lets the trigger fire again on the next state entry.
        _playTrigger.Reset();
    }



    private void PlayFx(Animator animator)
    {
        bool play = false;

        // Facing comes from the sign of localScale.x: negative counts as left and positive as
        // right. A scale x of zero plays for neither one-sided condition.
        switch (DirectionCondition)
        {
            case EAnimFxDirectionCondition.BothSide:
                play = true;
                break;
            case EAnimFxDirectionCondition.OnlyLeft:
                play = (animator.transform.localScale.x < 0);
                break;
            case EAnimFxDirectionCondition.OnlyRight:
                play = (animator.transform.localScale.x > 0);
                break;
            default:
                break;
        }

        if (play)
        {
            // The int form of Random.Range excludes its upper bound, so with three ids randIndex
            // is 0, 1 or 2.
            int randIndex = UnityEngine.Random.Range(0, FxIds.Count);
            int fxId = FxIds[randIndex];

            int playingId = -1;
            int? assignedPlayingId;
            assignedPlayingId = null;
            // Only a positive UniquePlayingId is passed on; zero or a negative value leaves
            // assignedPlayingId null.
            if (UniquePlayingId > 0) 
            {
                assignedPlayingId = UniquePlayingId;
            }

            // Attached play needs both FollowBind and a cached agent; otherwise the effect goes
            // through FXManager at a world position.
            if (FollowBind && _agent)
            {
                playingId = _agent.PlayAttachedFx(fxId, Offset, !DontFlip, this.FromPart, assignedPlayingId, null);
                if (AnimStopable)
                {
                    _agent.AddAnimStopableFx(playingId);
                }
            }
            else
            {
                Vector3 offset = XMath.MultiplyVec3(Offset, animator.transform.localScale);
                Vector3 direction = Vector3.one;
                // Unless DontFlip is set, BothSide copies the full scale as the direction,
                // OnlyLeft forces x to -1, and OnlyRight keeps Vector3.one.
                if (!DontFlip)
                {
                    switch (DirectionCondition)
                    {
                        case EAnimFxDirectionCondition.BothSide:
                            direction = animator.transform.localScale;
                            break;
                        case EAnimFxDirectionCondition.OnlyLeft:
                            direction.x = -1f;
                            break;
                        case EAnimFxDirectionCondition.OnlyRight:
						default:
							break;
                    }
                }



                Vector3 basePos = animator.rootPosition;
                if (_agent)
                {
                    GetValidBasePosition(out basePos);
                }
                playingId = Singleton<FXManager>.Instance.PlayFx(fxId, animator.rootPosition + offset, direction, assignedPlayingId,
                                             animator.name, "anim one shot", fxId.ToString());
                // Free effects are registered as anim-stoppable only when an agent exists to hold
                // them.
                if (AnimStopable && _agent)
                {
                    _agent.AddAnimStopableFx(playingId);
                }
            }
            
            // The id is recorded whichever branch ran, so a later firing in the same visit fails
            // _loopTest unless PlayPerLoop is set.
            _playedFxId.Add(playingId);
        }
    }

    private void UpdateParamValid(Animator animator)
    {
        // Runs on every enter and update, so a mark gained or lost mid-state changes the later
        // firings.
        if (SwitchParam.Length > 0)
        {
            if (_agent && _agent.AbilityMgr != null)
            {
                bool valid = _agent.AbilityMgr.HasAbilityMark(SwitchParam);
                _paramValid = (valid == ValidIfParamEquals);
            }
            else
            {
                _paramValid = true;
            }
        }
    }

    /// <summary>
    /// Prefers the world position of the first body part named FromPart and falls back to the
    /// agent's FeetPos; the returned bool tells which one was used.
    /// </summary>
    private bool GetValidBasePosition(out Vector3 pos)
    {
        if (!string.IsNullOrEmpty(FromPart))
        {
            var parts = _agent.GetBodyPart(this.FromPart);
            if (parts != null && parts.Count > 0)
            {
                pos = parts[0].transform.position;
                return true;
            }
        }

        pos = _agent.FeetPos;
        return false;
    }
}
