/*
 * Plays a sprite effect picked at random from SpriteFxConfigs when the trigger built from PlayTime
 * returns a value. The effect is either attached to the agent or placed in the world at a body
 * part or the root position. Enter caches the agent, and Enter and Update both refresh the
 * ability-mark condition and poll the trigger. Each play id is recorded in _playedFxId. Exit
 * optionally stops the recorded effects, then clears the set and resets the trigger for the next
 * visit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One candidate effect. BaseAngle plus a random offset within half of AngleRandom on each side
/// gives the rotation used when FollowBind is off.
/// </summary>
[System.Serializable]
public class AnimSpriteFxConfig
{
    public string SpriteFxName = string.Empty;
    public float BaseAngle;
    public float AngleRandom;
}

public class AnimSpriteFxOneShot : StateMachineBehaviour
{
    public List<AnimSpriteFxConfig> SpriteFxConfigs;
    public string FromPart;
    [Range(0, 1)]
    public float PlayTime;
    public Vector2 Offset;
    public bool StopOnExit;
    public bool FollowBind;

    public bool PlayPerLoop = true;
    public bool AnimStopable = true;

    public string SwitchParam = string.Empty;
    public bool ValidIfParamEquals = true;
    

    private AnimOneShotTrigger _playTrigger;
    /// <summary>
    /// Ids played since entering the state, which also gate repeat plays through _loopTest.
    /// </summary>
    private HashSet<int> _playedFxId;

    private BaseAgent _agent;

    private bool _paramValid = true;

    private void Awake()
    {
        _playTrigger = new AnimOneShotTrigger(this.PlayTime, true);
        _playedFxId = new HashSet<int>();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!this._agent)
            this._agent = animator.GetComponent<BaseAgent>();

        this.UpdateParamValid(animator);

        // Enter does not reset the trigger; OnStateExit resets it at the end of the previous
        // visit.
        bool? shouldPlay = _playTrigger.Update(animatorStateInfo.normalizedTime);

        if (shouldPlay.HasValue &&
            this.SpriteFxConfigs.Count > 0 &&
            this._loopTest &&
            this._paramValid)
        {
            this.PlaySpriteFx(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        this.UpdateParamValid(animator);

        bool? shouldPlay = _playTrigger.Update(animatorStateInfo.normalizedTime);
        if (shouldPlay.HasValue &&
            this.SpriteFxConfigs.Count > 0 &&
            this._loopTest &&
            this._paramValid)
        {
            this.PlaySpriteFx(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (this.StopOnExit)
        {
            var it = this._playedFxId.GetEnumerator();
            while (it.MoveNext())
            {
                if (this._agent)
                {
                    this._agent.StopAttachedSpriteFx(it.Current);
                }
                else
                {
                    Singleton<SpriteFxManager>.Instance.StopFx(it.Current);
                }
            }
        }

        this._playedFxId.Clear();

        this._playTrigger.Reset();
    }

    private void PlaySpriteFx(Animator animator)
    {
        // The integer Random.Range excludes its upper bound, so every index from 0 to Count - 1
        // can be picked.
        int randomIndex = Random.Range(0, this.SpriteFxConfigs.Count);
        AnimSpriteFxConfig config = this.SpriteFxConfigs[randomIndex];

        int playId = -1;
        // Attached effects ignore the config's angles and take only its name.
        if (this.FollowBind)
        {
            playId = this._agent.PlayAttachedSpriteFx(
                    config.SpriteFxName,
                    this.Offset,
                    this.FollowBind,
                    this.FromPart);

            if (this.AnimStopable)
            {
                this._agent.AddAnimStopableSpriteFx(playId);
            }
        }
        else
        {
            // Used only when there is no agent; otherwise the agent's ValidScale applies.
            Vector3 scale = animator.transform.localScale;

            // The angle is multiplied by the x scale, so it mirrors for a flipped agent: BaseAngle
            // 30 with AngleRandom 0 and a scale x of -1 gives -30.
            float angle = (this._agent ? this._agent.ValidScale.x : scale.x) * (config.BaseAngle + Random.Range(-config.AngleRandom * 0.5f, config.AngleRandom * 0.5f));

            // Offset is scaled the same way. With an agent, the body part or feet position
            // replaces the root position.
            Vector3 fixedOffsetVec = XMath.MultiplyVec3((Vector3)this.Offset, this._agent ? this._agent.ValidScale : scale);
            Vector3 position = animator.rootPosition;
            if (this._agent)
            {
                Vector3 bpPos;
                bool hasBpPos = this.GetValidBasePosition(out bpPos);
                position = bpPos;
            }

            // Facing comes from the agent, or, without an agent, from whether the x scale is
            // non-negative.
            playId = Singleton<SpriteFxManager>.Instance.PlaySpriteFx(
                            config.SpriteFxName,
                            position + fixedOffsetVec,
                            angle,
                            this._agent ? this._agent.IsFacingRight : scale.x >= 0,
                            null);

            if (this.AnimStopable && this._agent)
            {
                this._agent.AddAnimStopableSpriteFx(playId);
            }
        }

        this._playedFxId.Add(playId);
    }

    private void UpdateParamValid(Animator animator)
    {
        if (this.SwitchParam.Length > 0)
        {
            bool has = this._agent.AbilityMgr.HasAbilityMark(this.SwitchParam);
            this._paramValid = has == this.ValidIfParamEquals;
        }
    }

    /// <summary>
    /// Takes the first transform of the named body part, and otherwise the agent's feet.
    /// </summary>
    private bool GetValidBasePosition(out Vector3 bodyPartPos)
    {
        if (!string.IsNullOrEmpty(this.FromPart))
        {
            var parts = _agent.GetBodyPart(this.FromPart);
            if (parts != null && parts.Count > 0)
            {
                bodyPartPos = parts[0].transform.position;
                return true;
            }
        }

        bodyPartPos = (Vector3)_agent.FeetPos;
        return false;
    }

    /// <summary>
    /// True until something plays during this visit, and after that only if PlayPerLoop is set, so
    /// with PlayPerLoop off at most one effect plays per entry.
    /// </summary>
    private bool _loopTest
    {
        get
        {
            return this._playedFxId.Count == 0 || this.PlayPerLoop;
        }
    }
}
