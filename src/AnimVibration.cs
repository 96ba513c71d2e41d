/*
 * Sends a controller vibration with the configured motor strengths, duration and player index when
 * the state reaches EventTime, once per entry or, with LoopTrigger, once per animation loop.
 */
using UnityEngine;
using XInputDotNetPure;

public class AnimVibration : StateMachineBehaviour
{
    [Range(0, 1)]
    public float EventTime;
    public bool LoopTrigger;

    [Range(0, 1)]
    public float leftMotor;
    [Range(0, 1)]
    public float rightMotor;
    public float duration;
    public EPlayerIndex playindex;

    BaseAgent _agent;
    AnimOneShotTrigger _trigger;  
 

    public void Awake()
    {
        // LoopTrigger is copied here, so changing it afterwards has no effect on this instance.
        _trigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
    }
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The BaseAgent serves only as a presence check: states on objects without one never
        // vibrate.
        if (!(bool)_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        _trigger.Reset();
        TrrigerVibration(animatorStateInfo);
       

    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        TrrigerVibration(animatorStateInfo);

    }

    void TrrigerVibration(AnimatorStateInfo animatorStateInfo)
    {
        if ((bool)_agent)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime).HasValue)
            {
                Singleton<UIManager>.Instance.UIInputSystem.XInteraction.SetVibration(leftMotor, rightMotor, duration,playindex);
            }
        }
    }
}
