/*
 * Asks its parent chain to force-finish active, unfinished events whose identify code matches; a
 * code of -1 turns it into a no-op.
 */
using UnityEngine;

public class GE_ForceFinishEvent : GameEvent 
{
	public int TargetEventIndentifyCode = -1;

	public GE_ForceFinishEvent()
		: base()
	{}

	public override void Active()
	{
		base.Active();
		if(TargetEventIndentifyCode != -1)
		{
			_parentChain.ForceFinishEvent(TargetEventIndentifyCode);
		}
		OnFinish();
	}
}
