namespace Editor_DecisionTree {
	/// <summary>
	/// Not is zero, so an unset decorator type reads as Not.
	/// </summary>
	public enum EDecorateType
	{
		Not,		// 反条件
		Delay,  // 延迟
		CoolDown,	// 冷却
		Log		// 记录时间
	}
}
