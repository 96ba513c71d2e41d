/*
 * Ends the life of the SummonObject on the animator's object at a set point of an animator state.
 * The component is looked up once and cached. The trigger is reset on entry and polled on entry
 * and on each update, and a hit calls EndLife.
 */
using UnityEngine;

public class AnimFinishSummon : StateMachineBehaviour
{

    [Range(0f, 1f)]
    public float TriggerTime;

    private AnimOneShotTrigger _trigger;

    private SummonObject _so;

    void Awake()
    {
        _trigger = new AnimOneShotTrigger(TriggerTime);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

        _trigger.Reset();
        if (!_so)
        {
            _so = animator.GetComponent<SummonObject>();
        }
        if (_so)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                Finish();
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (_so)
        {
            if (_trigger.Update(animatorStateInfo.normalizedTime)!=null)
            {
                Finish();
            }
        }
    }

    void Finish()
    {
        _so.EndLife();
    }

}
