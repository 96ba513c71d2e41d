/*
 * On activation, sets the game phase back to the title screen and finishes.
 */
using UnityEngine;

public class GE_FinishTimeAttack : GameEvent 
{
	public GE_FinishTimeAttack()
		: base()
	{}

	public override void Active()
	{
		base.Active();
		Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
		OnFinish();
	}
}
