/*
 * Asks the camera controller to focus on this agent when a one-shot trigger reports true at
 * StartTime, either on entry or during updates. The focus offset, duration, speed and linear flag
 * go straight to ForceFocusAt.
 */
using UnityEngine;

/// <summary>
/// 动画摄像头聚焦
/// </summary>
public class AnimCameraFocusEvent : StateMachineBehaviour
{
    // 聚焦开始时间
    [Range(0.0f, 1.0f)]
    public float StartTime = 0.0f;
    // 聚焦的时间
    public float Duration = 0.0f;
    // 聚焦的位置偏移
    public Vector2 OffsetSize = Vector2.zero;
    // 聚焦速度
    public float FocusSpeed = 4.0f;
    // 是否线性速度
    public bool LinearSpeed = false;
    // 是否循环
    public bool FocusLoop = false;

    // 角色对象
    private BaseAgent _baseAgent;
    // 触发器
    private AnimOneShotTrigger _focusTrigger;

    private void Awake()
    {
        _focusTrigger = new AnimOneShotTrigger(StartTime, true);
        // FocusLoop is copied into LoopShooting after construction, separately from the
        // constructor's second argument.
        _focusTrigger.LoopShooting = FocusLoop;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The agent is looked up again on every entry rather than cached.
        _baseAgent = animator.GetComponent<BaseAgent>();
        _focusTrigger.Reset();
        bool? hit = _focusTrigger.Update(animatorStateInfo.normalizedTime);
        // Only a true result starts the focus; false and null results are ignored.
        if (hit != null && hit.Value)
        {
            StartCameraFocus();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? hit = _focusTrigger.Update(animatorStateInfo.normalizedTime);
        if (hit != null && hit.Value)
        {
            StartCameraFocus();
        }
    }

    // 启动摄像头聚焦
    private void StartCameraFocus()
    {
        Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ForceFocusAt(_baseAgent, OffsetSize, Duration, FocusSpeed, LinearSpeed);
    }
}
