/*
 * Zooms the camera target to ZoomFov over ZoomDuration at ZoomSpeed when the state reaches
 * ZoomTime, either once per entry or once per loop depending on ZoomPerLoop.
 */
using UnityEngine;

public class AnimZoomCameraEvent : StateMachineBehaviour 
{
    [Range(0, 1)]
    public float ZoomTime;
    public bool ZoomPerLoop;

    public float ZoomFov = 56.0f;
    public float ZoomSpeed = 12.0f;
    public float ZoomDuration = 1.0f;

    AnimOneShotTrigger _zoomTrigger;

    void Awake()
    {
        // The constructor defaults to looping, and the next line replaces that before any Update
        // runs.
        _zoomTrigger = new AnimOneShotTrigger(ZoomTime);
        _zoomTrigger.LoopShooting = ZoomPerLoop;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Reset on entry so each visit to the state can zoom again.
        _zoomTrigger.Reset();
        bool? trigger = _zoomTrigger.Update(animatorStateInfo.normalizedTime);
        if(trigger.HasValue && trigger.Value)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ZoomFov(ZoomFov, ZoomDuration, false, ZoomSpeed);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? trigger = _zoomTrigger.Update(animatorStateInfo.normalizedTime);
        if (trigger.HasValue && trigger.Value)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ZoomFov(ZoomFov, ZoomDuration, false, ZoomSpeed);
        }
    }
}
