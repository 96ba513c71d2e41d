/*
 * Mirrors an Animator state onto the SpriteAnimPlayer on the same object: fade-in on entry,
 * fade-out on exit, and the state's normalizedTime passed to the player on every update. Each time
 * the loop count rises it signals Loop, and for a non-looping state it also clears the Animator
 * bool "play".
 */
using UnityEngine;

public class SpriteFxAnimStateEvent : StateMachineBehaviour
{
    private SpriteAnimPlayer _playerComp;
    private int _storedLoopCount;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

        _storedLoopCount = 0;

        if (!(bool)_playerComp)
        {
            _playerComp = animator.GetComponent<SpriteAnimPlayer>();
        }

        if ((bool)_playerComp)
        {
            _playerComp.OnSpriteAnimState(EAnimState.FadeIn);
            _playerComp.SetPlayNormalizedTime(animatorStateInfo.normalizedTime);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {  
        if ((bool)_playerComp)
        {
            int currentLoopCount = Mathf.FloorToInt(animatorStateInfo.normalizedTime);
            // The count restarts at 0 on each entry, so crossing 1.0 signals once; entering at 2.3
            // signals once on the first update and stores 2.
            if(currentLoopCount > _storedLoopCount)
            {
                _storedLoopCount = currentLoopCount;
                _playerComp.OnSpriteAnimState(EAnimState.Loop);
                if (!animatorStateInfo.loop)
                {
                    animator.SetBool("play", false);
                }
            }
            _playerComp.SetPlayNormalizedTime(animatorStateInfo.normalizedTime);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if ((bool)_playerComp)
        {
            _playerComp.OnSpriteAnimState(EAnimState.FadeOut);
        }
    }
}
