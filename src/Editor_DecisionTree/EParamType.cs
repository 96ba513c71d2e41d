/*
 * Editor parameter value types; a separate enum from the global-namespace EParamType.
 */
namespace Editor_DecisionTree {
	public enum EParamType
	{
		Int,
		Float,
		Bool,
		Vector2D
	}
}
