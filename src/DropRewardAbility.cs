/*
 * Ability that spawns the configured reward prefab at the owner's center position, ignoring the
 * target.
 */
using UnityEngine;

public class DropRewardAbility : Ability
{
	public DropRewardAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

    public AData_DropReward SrcData { get { return (AData_DropReward)_data.Target; } }

    public string RewardPrefabName { get { return SrcData.RewardPrefabName; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
        Singleton<RewardManager>.Instance.SpawnDropReward(RewardPrefabName, Owner.CenterPos);
	}
}
