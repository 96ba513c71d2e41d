/*
 * Sets or resets the Animator trigger named by ParamName when the event fires, depending on
 * SetToValue.
 */
using UnityEngine;

public class TriggerParamEvent : ParameterEvent
{
	// 如果为true，则设置为播放，为false则设置为不播放。
	public bool SetToValue;

	public override void ShootEvent(Animator animator)
	{
		if (SetToValue)
			animator.SetTrigger(ParamName);
		else
			animator.ResetTrigger(ParamName);
	}
}
