/*
 * Switches the object's Collider2D between trigger and solid once, at a chosen normalized time
 * within the state.
 */
using System;
using UnityEngine;

public class TrapSwitchColliderEvent : StateMachineBehaviour
{
	public enum ESwitchMode
	{
		SwitchOn,
		SwitchOff
	}

	public ESwitchMode SwitchMode = ESwitchMode.SwitchOff;
	[Range(0f, 1f)]
	public float SwitchTime;

	private Collider2D _collider;
	private AnimOneShotTrigger _trigger;

	private void Awake()
	{
		_trigger = new AnimOneShotTrigger(SwitchTime);
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		// The collider is fetched again on every entry; if there is none, the state does nothing.
		_collider = animator.GetComponent<Collider2D>();
		if (_collider)
		{
			_trigger.Reset();
			bool? result = _trigger.Update(animatorStateInfo.normalizedTime);
			if (result.HasValue)
				SwitchCollider();
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if (_collider)
		{
			bool? result = _trigger.Update(animatorStateInfo.normalizedTime);
			if (result.HasValue)
				SwitchCollider();
		}
	}

	private void SwitchCollider()
	{
		if (_collider)
			_collider.isTrigger = (SwitchMode == ESwitchMode.SwitchOff) ? true : false;
	}
}
