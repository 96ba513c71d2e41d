/*
 * Calls Show or Hide on the BaseAgent of the animator's object each time the interval trigger
 * returns true. That trigger is built from StartTime and 1. Enter resets the trigger, caches the
 * agent and polls once while ShowOrHide is not None. Update polls every frame while an agent
 * exists.
 */
using UnityEngine;

// 当前脚本用来实现魔王在特殊动作下透视的效果
public class AnimShowOrHideCharacter : StateMachineBehaviour
{
    public enum ESelectType
    {
        None = 0,
        Show = 1,
        Hide = 2,
    }

    [Range(0, 1)]
    public float StartTime;
    public ESelectType ShowOrHide = ESelectType.None;

    private AnimIntervalTrigger _trigger;
    private BaseAgent _baseAgent;

    private void Awake()
    {
        _trigger = new AnimIntervalTrigger(this.StartTime, 1);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        if (!_baseAgent)
            _baseAgent = animator.GetComponent<BaseAgent>();

        if (this.ShowOrHide != ESelectType.None)
        {
            bool? shouldActive = _trigger.Update(animatorStateInfo.normalizedTime);
            if (shouldActive.HasValue && shouldActive.Value)
            {
                // Only Hide maps to false; the trailing true covers None, which Enter never
                // reaches because of the check above.
                bool doShow = this.ShowOrHide == ESelectType.Show ? true :
                    this.ShowOrHide == ESelectType.Hide ? false : true;
                // Without an agent the trigger is still polled on enter, but no call is made.
                if (this._baseAgent)
                {
                    if (doShow)
                    {
                        this._baseAgent.Show();
                    }
                    else
                    {
                        this._baseAgent.Hide();
                    }
                }
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Update checks for an agent rather than for ShowOrHide, so with None a true result still
        // calls Show.
        if (this._baseAgent)
        {
            bool? shouldActive = _trigger.Update(animatorStateInfo.normalizedTime);
            if (shouldActive.HasValue && shouldActive.Value)
            {
                bool doShow = this.ShowOrHide == ESelectType.Show ? true :
                    this.ShowOrHide == ESelectType.Hide ? false : true;
                if (doShow)
                {
                    this._baseAgent.Show();
                }
                else
                {
                    this._baseAgent.Hide();
                }
            }
        }
    }
}
