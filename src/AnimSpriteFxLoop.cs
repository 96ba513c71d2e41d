/*
 * Starts a sprite effect attached to the agent when the animator state is entered and stops it on
 * exit. Enter first checks an optional ability mark named by SwitchParam against
 * ValidIfParamEquals. If the check passes, it plays the effect through PlayAttachedSpriteFx and
 * stores the play id. Exit stops that id and sets it back to -1.
 */
using UnityEngine;

public class AnimSpriteFxLoop : StateMachineBehaviour
{
    public string SpriteFxName = string.Empty;
    public string FromPart;
    public Vector2 Offset;

    public bool AnimStopable = true;

    public string SwitchParam = string.Empty;
    public bool ValidIfParamEquals = true;

    private BaseAgent _agent;

    /// <summary>
    /// Stays true when SwitchParam is empty, and otherwise changes only when UpdateParamValid runs
    /// on enter.
    /// </summary>
    private bool _paramValid = true;

    private int _fxPlayId = -1;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (!this._agent)
            this._agent = animator.GetComponent<BaseAgent>();

        this.UpdateParamValid(animator);

        if (this._agent && this._paramValid)
        {
            this._fxPlayId =
                this._agent.PlayAttachedSpriteFx(
                    this.SpriteFxName,
                    this.Offset,
                    true,
                    this.FromPart);

            if (this.AnimStopable)
            {
                _agent.AddAnimStopableSpriteFx(this._fxPlayId);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (this._agent && this._fxPlayId != -1)
        {
            this._agent.StopAttachedSpriteFx(this._fxPlayId);
            this._fxPlayId = -1;
        }
    }

    private void UpdateParamValid(Animator animator)
    {
        // An empty SwitchParam means no condition. The mark is read through the agent, so this
        // expects _agent to be set.
        if (this.SwitchParam.Length > 0)
        {
            bool has = this._agent.AbilityMgr.HasAbilityMark(this.SwitchParam);
            this._paramValid = has == this.ValidIfParamEquals;
        }
    }
}
