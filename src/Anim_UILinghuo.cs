using UnityEngine;

public class Anim_UILinghuo : StateMachineBehaviour {

	/// <summary>
	/// 触发循环
	/// </summary>
	public bool LoopTrigger = false;
	private AnimatorCtrl m_AnimatorCtrl = null;

	AnimOneShotTrigger _trigger;
	[Range(0f, 1f)]
	public float EventTime = 1;
	#region 状态机相关
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		// Trigger is rebuilt on each entry so the event can fire again on the next play of the
		// state.
		_trigger = new AnimOneShotTrigger(EventTime, LoopTrigger);
		if (!m_AnimatorCtrl)
		{
			m_AnimatorCtrl = animator.GetComponent<AnimatorCtrl>();
		}
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		 // Clears "play" when EventTime is reached; with LoopTrigger this is handled by
		 // AnimOneShotTrigger per loop.
		 bool? animTime = _trigger.Update(animatorStateInfo.normalizedTime);
		if(animTime !=null)
		{
			if (m_AnimatorCtrl != null)
			{
				m_AnimatorCtrl.SetBoolean("play", false);
			}
		}
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		// Clears the flag also when the state is left before EventTime.
		if (m_AnimatorCtrl != null)
		{
			m_AnimatorCtrl.SetBoolean("play", false);
		}
	}
	#endregion
}
