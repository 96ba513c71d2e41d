using UnityEngine;

/// <summary>
/// animator behaviour to using in conjuction with FlashEffect Script
/// </summary>
public class AnimFlashEffect : StateMachineBehaviour
{

    public bool EnableFlash;

    //flash number in a flash event
    public int FlashNumber = 2;

    //delay between each flash
    public float FlashInterval = 0.5f;

    //total duration of a flash event
    public float FlashDuration = 1f;

    //the flash color
    public Color FlashColor = new Color(1,1,1,0.5f);
    
    private BaseAgent _agent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo,
        int layerIndex)
    {
        if (!_agent)
        {
            _agent = animator.GetComponent<BaseAgent>();
        }
        // Without a BaseAgent on the animator nothing flashes, even with EnableFlash set.
        if (_agent)
        {
            if (EnableFlash)
            {
                //start flash if user enable this behaviour
                _agent.StartFlashEffect(FlashNumber, FlashInterval, FlashDuration, FlashColor);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo,
        int layerIndex)
    {
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {

    }
}
