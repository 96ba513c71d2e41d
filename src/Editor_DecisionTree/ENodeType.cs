namespace Editor_DecisionTree {
	/// <summary>
	/// Values are implicit. None is zero, the default node type.
	/// </summary>
	public enum ENodeType
	{
		None,
		Selector,       // 选择执行第一个成功的分支
		Sequencer,      // 顺序执行成功的分支
		Decision,		// 决策节点
		Condition,      // 判断条件，最后一个节点一定是条件节点
		Decorator,      // 装饰器
		Probe           // 探测或修改运行时状态
	}
}
