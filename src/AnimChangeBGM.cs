/*
 * Switches the background music at a chosen point of an animator state. On entry the trigger is
 * reset, then it is polled with the state's normalized time on entry and on every update, and each
 * time it reports a hit the audio manager plays NewBGM.
 */
using UnityEngine;

public class AnimChangeBGM : StateMachineBehaviour
{
    [Range(0.0f, 1.0f)]
    public float EventTime;    
    public bool ForceTriggerOnExit;

    public string NewBGM = string.Empty;

    private AnimOneShotTrigger _trigger;

    public void Awake()
    {
        _trigger = new AnimOneShotTrigger(EventTime, true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo,
        int layerIndex)
    {
        _trigger.Reset();
        if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)        
        {
            DoTrigger();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)        
        {
            DoTrigger();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // This runs even if the trigger already fired during the state, so the same music request
        // can be sent twice.
        if (ForceTriggerOnExit)
        {
            DoTrigger();
        }
    }

    void DoTrigger()
    {
        Singleton<AudioManager>.Instance.PlayBGM(NewBGM);
    }

}
