/*
 * Ability that asks the battle manager to finish the summoned agent registered under the
 * configured summon id.
 */
using UnityEngine;

public class FinishSummonAgentAbility : Ability
{
	public FinishSummonAgentAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

    public AData_FinishSummonAgent SrcData { get { return (AData_FinishSummonAgent)_data.Target; } }

    public int SummonId { get { return SrcData.SummonId; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
        Singleton<BattleManager2D>.Instance.FinishSummonAgent(SummonId);
	}
}
