/*
 * Probe kinds for the decision tree; SearchTarget (0) is the only member.
 */
namespace Editor_DecisionTree {
	public enum EProbeType
	{
		SearchTarget
	}
}
