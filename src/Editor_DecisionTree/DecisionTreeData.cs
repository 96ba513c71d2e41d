using System;

namespace Editor_DecisionTree
{
    /// <summary>
    /// One monster behaviour tree as the editor saves it (DTData, keyed by AIType): the children of
    /// RootNode go under the runtime tree's root selector. Node fields read per node type:
    /// Decision: DecisionCode, ValueParam as duration when above 0.
    /// Condition Float/Int/BoolCheck: the blackboard name at CheckParamIndex, ValueParam or
    /// BoolParam, CompareMode. RandomChance: Chance. Distance and gap checks: CompareMode,
    /// ValueParam. CheckAbilityMark: TextParam, BoolParam (has the mark), ValueParam above 0 (on the
    /// player). IsRecovered and TargetSideCheck (target on the back): BoolParam. BuffCheck:
    /// ValueParam as buff id, BoolParam. DifficultyCheck: ValueParam, CompareMode.
    /// Decorator: Chance; Delay and CoolDown ValueParam seconds; Log TextParam; one child.
    /// Probe SearchTarget: BoolParam (looking for an enemy). Disabled nodes are left out.
    /// </summary>
    [Serializable]
    public class DecisionTreeData : JsonDataItem, IHasId
    {
        public int Id { get; set; }
        public string TreeName = string.Empty;
        public BlackBoard BlackBoard = new BlackBoard();
        public DTNodeData RootNode = new DTNodeData();

        /// <summary>
        /// Makes a new runtime tree with this tree's nodes.
        /// </summary>
        public DecisionTree BuildRuntimeDT()
        {
            DecisionTree dt = new DecisionTree();
            dt.TreeName = TreeName;
            AddChildren(dt, dt.RootSelector, RootNode);
            return dt;
        }

        private void AddChildren(DecisionTree dt, DTNode node, DTNodeData data)
        {
            foreach (DTNodeData childData in data.ChildrenNodes)
            {
                if (!childData.Enable)
                {
                    continue;
                }
                DTNode child = CreateNode(dt, childData);
                if (child)
                {
                    child.Description = childData.Descrition;
                    node.AddChild(child);
                    AddChildren(dt, child, childData);
                }
            }
        }

        private DTNode CreateNode(DecisionTree dt, DTNodeData data)
        {
            switch (data.NodeType)
            {
                case ENodeType.Selector:
                    return new DTSelector(dt);
                case ENodeType.Sequencer:
                    return new DTSequence(dt);
                case ENodeType.Decision:
                    return new DTDecision(dt, data.DecisionCode, data.ValueParam > 0f ? data.ValueParam : (float?)null);
                case ENodeType.Condition:
                    return CreateCondition(dt, data);
                case ENodeType.Decorator:
                    return CreateDecorator(dt, data);
                case ENodeType.Probe:
                    return new DTP_SearchTarget(dt, data.BoolParam);
                default:
                    return null;
            }
        }

        private DTNode CreateCondition(DecisionTree dt, DTNodeData data)
        {
            switch (data.ConditionType)
            {
                case EConditionType.FloatCheck:
                    return new DTC_FloatCheck(dt, BlackBoard.ParamNames[data.CheckParamIndex], data.ValueParam, data.CompareMode);
                case EConditionType.IntCheck:
                    return new DTC_IntCheck(dt, BlackBoard.ParamNames[data.CheckParamIndex], (int)data.ValueParam, data.CompareMode);
                case EConditionType.BoolCheck:
                    return new DTC_BoolCheck(dt, BlackBoard.ParamNames[data.CheckParamIndex], data.BoolParam);
                case EConditionType.RandomChance:
                    return new DTC_RandomChance(dt, data.Chance);
                case EConditionType.DistanceToTarget:
                    return new DTC_DistanceToTarget(dt, data.CompareMode, data.ValueParam);
                case EConditionType.HoriDistanceToTarget:
                    return new DTC_HoriDistanceToTarget(dt, data.CompareMode, data.ValueParam);
                case EConditionType.VertDistanceToTarget:
                    return new DTC_VertDistanceToTarget(dt, data.CompareMode, data.ValueParam);
                case EConditionType.AltitudeFromTarget:
                    return new DTC_AltitudeFromTarget(dt, data.CompareMode, data.ValueParam);
                case EConditionType.HoriGapFromTarget:
                    return new DTC_HoriGapFromTarget(dt, data.CompareMode, data.ValueParam);
                case EConditionType.CheckAbilityMark:
                    return new DTC_CheckAbilityMark(dt, data.TextParam, data.BoolParam, data.ValueParam > 0f);
                case EConditionType.IsRecovered:
                    return new DTC_IsRecovered(dt, data.BoolParam);
                case EConditionType.BuffCheck:
                    return new DTC_BuffCheck(dt, (int)data.ValueParam, data.BoolParam);
                case EConditionType.TargetSideCheck:
                    return new DTC_TargetOnWhitchSide(dt, data.BoolParam);
                case EConditionType.DifficultyCheck:
                    return new DTC_DifficultyCheck(dt, (int)data.ValueParam, data.CompareMode);
                default:
                    return null;
            }
        }

        private DTNode CreateDecorator(DecisionTree dt, DTNodeData data)
        {
            switch (data.DecorateType)
            {
                case EDecorateType.Not:
                    return new DTD_Not(dt, data.Chance);
                case EDecorateType.Delay:
                    return new DTD_Delay(dt, data.ValueParam, dt, data.Chance);
                case EDecorateType.CoolDown:
                    return new DTD_CoolDown(dt, data.ValueParam, dt, data.Chance);
                case EDecorateType.Log:
                    return new DTD_Log(dt, data.TextParam);
                default:
                    return null;
            }
        }
    }
}
