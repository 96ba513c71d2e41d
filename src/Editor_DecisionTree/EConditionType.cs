/*
 * Condition kinds for the decision-tree editor, numbered from FloatCheck = 0 to DifficultyCheck =
 * 13.
 */
namespace Editor_DecisionTree {
	public enum EConditionType
	{
		FloatCheck,
		IntCheck,
		BoolCheck,
		RandomChance,
		DistanceToTarget,
		HoriDistanceToTarget,
		VertDistanceToTarget,
		AltitudeFromTarget,
		HoriGapFromTarget,
		CheckAbilityMark,
		IsRecovered,
		BuffCheck,
		TargetSideCheck,
		DifficultyCheck
	}
}
