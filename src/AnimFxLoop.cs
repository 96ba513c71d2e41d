/*
 * Plays an attached effect from the owning agent when an animator state is entered, and stops it
 * on exit. Entry first checks whether the agent's ability marks allow the effect, then looks up
 * its config by FxId. It plays the effect with the offset, flip and source part, and keeps the
 * returned play id so exit can stop that same instance.
 */
using UnityEngine;

public class AnimFxLoop : StateMachineBehaviour
{
    public string FromPart;
    public int FxId;
    public Vector2 Offset;
    [Header("（现已改为检查标记）")]
    public string SwitchParam = string.Empty;
    public bool ValidIfParamEquals = true;
    public bool DontFlip;
    public bool StopOnExit = true;
    public bool AnimStopable = true;
    [Tooltip("必须大于0才有效")]
    public int UniquePlayingId;

    /// <summary>
    /// This defaults to true and is recomputed on each entry.
    /// </summary>
    private bool _paramValid = true;

    private BaseAgent _agent;
    private int _fxPlayId = -1;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();

        }
        if (_agent)
        {
            UpdateParamValid(animator);            
            if (_paramValid)
            {
                var fxConfig = ConfigManager.FxConfigs.ConfigDict[FxId];
                if (fxConfig != null)
                {
                    int? playingId = null;
                    // Only a positive UniquePlayingId is passed on; zero or negative sends null.
                    if (UniquePlayingId > 0)
                    {
                        playingId = UniquePlayingId;
                    }
                    Debug.LogFormat("playing fx: {0} by playingId: {1}",FxId, UniquePlayingId);
                    _fxPlayId = _agent.PlayAttachedFx(FxId, Offset, !DontFlip, FromPart, playingId);
                    if (AnimStopable)
                    {
                        _agent.AddAnimStopableFx(_fxPlayId);
                    }
                }
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (StopOnExit && _agent && _fxPlayId != -1)
        {
            _agent.StopAttachedFx(_fxPlayId);
            // The id is cleared so a later exit without a new play does nothing.
            _fxPlayId = -1;
        }
    }

    private void UpdateParamValid(Animator animator)
    {
        // An empty SwitchParam or a missing ability manager leaves the effect enabled. Otherwise
        // it plays only when having the mark matches ValidIfParamEquals, so false plays it only
        // while the mark is absent.
        if (SwitchParam.Length > 0 && _agent.AbilityMgr != null)
        {
            var m = _agent.AbilityMgr.HasAbilityMark(SwitchParam);          
            _paramValid = m == ValidIfParamEquals;
        }
        else
        {
            _paramValid = true;
        }
    }
}
