/*
 * Once per state visit, at a chosen normalized time, asks the agent on the animator's object to
 * add a parameter handler. Awake turns the configured value into a single float. A one-shot
 * trigger is reset on every state entry, and both entry and per-frame updates feed the state's
 * normalized time into that trigger.
 */
using UnityEngine;

public class AnimAddParamHandlerEvent : StateMachineBehaviour
{
    public float Delay = 0.0f;
    /// <summary>
    /// 参数名
    /// </summary>
    public string ParamName;
    /// <summary>
    /// 参数类型
    /// </summary>
    public EParamType ParamType;
    /// <summary>
    /// 参数值(非bool, trigger)
    /// </summary>
    public float FValue;
    /// <summary>
    /// 参数值(bool, trigger)
    /// </summary>
    public bool BValue;
    /// <summary>
    /// 持续时间
    /// </summary>
    public float Duration = 0.0f;
    /// <summary>
    /// 触发时间点
    /// </summary>
    [Range(0, 1)]
    public float EventTime = 0.75f;
    // 实际数值
    private float _destValue = 0.0f;
    // 触发器
    private AnimOneShotTrigger _trigger = null;
    // 角色对象
    private BaseAgent _agent;

    private void Awake()
    {
        // The value is worked out once as a float. Integer truncates, so an FValue of 2.7 becomes
        // 2. Bool and Trigger map to 1 or 0, and any other type keeps 0.
        switch (ParamType)
        {
            case EParamType.Scalar:
                _destValue = FValue;
                break;
            case EParamType.Integer:
                _destValue = (int)FValue;
                break;
            case EParamType.Bool:
            case EParamType.Trigger:
                _destValue = BValue ? 1 : 0;
                break;
            default:
                break;
        }
        _trigger = new AnimOneShotTrigger(EventTime, false);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _trigger.Reset();
        if (!_agent)
        {
            // 只会获取一次，这使得这个玩意只能用到ObjectAgent上
            _agent = animator.GetComponent<BaseAgent>();
        }
        if (_agent)
        {
            // The trigger is checked on entry as well as in OnStateUpdate, so the first frame of
            // the state is also tested against EventTime.
            bool? hit = _trigger.Update(animatorStateInfo.normalizedTime);
            // Any non-null result, true or false, adds the handler; a null result adds nothing.
            if (hit != null)
            {
                AddParamHandler();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_agent)
        {
            bool? hit = _trigger.Update(animatorStateInfo.normalizedTime);
            if (hit != null)
            {
                AddParamHandler();
            }
        }
    }

    private void AddParamHandler()
    {
        _agent.OnAnimAddParamHandler(ParamName, _destValue, ParamType, Duration, Delay);
    }
}
