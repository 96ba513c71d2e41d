/*
 * Ability that changes the mana of the artifact equipped in the current protagonist save data,
 * ignoring target and owner.
 */
using UnityEngine;

public class ChangeEquipedArtifactManaAbility : Ability
{
	public ChangeEquipedArtifactManaAbility(AbilityCarrier carrior, AbilityData data) : base(carrior, data)
	{
	}

	public AData_ChangeEquipedArtifactMana SrcData { get { return (AData_ChangeEquipedArtifactMana)_data.Target; } }

	public bool PercentMode { get { return SrcData.PercentMode; } }

	public float Amount { get { return SrcData.Amount; } }

	protected override void DoTrigger(BaseAgent target = null)
	{
        if (PercentMode)
        {
            Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactManaByPercent(Amount);
        }
        else
        {
            // Flat mode truncates Amount to an int, so 2.9 becomes 2 and -2.9 becomes -2.
            Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactMana((int)Amount);
        }
	}
}
