/*
 * Animator state behaviour that clears the "play" flag through AnimatorCtrl each time its state is
 * entered.
 */
using UnityEngine;

public class Anim_Normal : StateMachineBehaviour
{
	private AnimatorCtrl m_AnimatorCtrl = null;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		// Only the first entry fetches the controller; every entry clears "play".
		if (!m_AnimatorCtrl)
		{
			m_AnimatorCtrl = animator.GetComponent<AnimatorCtrl>();
		}
		// Going through AnimatorCtrl, not the Animator, also passes false to its AddBoolAct
		// callbacks.
		m_AnimatorCtrl.SetBoolean("play", false);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
	}
}
