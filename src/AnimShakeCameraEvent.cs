/*
 * Shakes the camera controller's target with ShakePower when the trigger built from ShakeTime
 * returns true. Awake sets the trigger's LoopShooting from ShakePerLoop. OnStateEnter resets the
 * trigger and polls it once, and OnStateUpdate polls it every frame.
 */
using UnityEngine;

public class AnimShakeCameraEvent : StateMachineBehaviour
{
    [Range(0, 1)]
    public float ShakeTime;
    public ECameraShake ShakePower;

    private AnimOneShotTrigger _shakeTrigger;
    public bool ShakePerLoop = true;

    private void Awake()
    {
        _shakeTrigger = new AnimOneShotTrigger(this.ShakeTime, true);
        _shakeTrigger.LoopShooting = this.ShakePerLoop;
    }

    // 为了保证播放的时候看到怪物的第一帧动作，特意使用Enter方式监听了
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        _shakeTrigger.Reset();
        bool? shouldShake = _shakeTrigger.Update(animatorStateInfo.normalizedTime);
        // Only a true result shakes, and nothing happens while ManagerRoot has no CameraCtrl.
        if (shouldShake.HasValue && shouldShake.Value && Singleton<ManagerRoot>.Instance.CameraCtrl)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(this.ShakePower);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        bool? shouldShake = _shakeTrigger.Update(animatorStateInfo.normalizedTime);
        if (shouldShake.HasValue && shouldShake.Value && Singleton<ManagerRoot>.Instance.CameraCtrl)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.CameraShake(this.ShakePower);
        }
    }
}
