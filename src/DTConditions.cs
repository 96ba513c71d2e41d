/*
 * Base classes for decision-tree condition leaves, giving them their tree's blackboard and a
 * blackboard key to test.
 */
using System;
using UnityEngine;


public abstract class DTCondition : DTLeaf
{
    public DTCondition(DecisionTree tree) : base(tree) { }
    /// <summary>
    /// Null when the tree reference tests false.
    /// </summary>
    public DTBlackBoard BlackBoard { get { return this._tree ? this._tree.Target.LocalBlackBoard : null; } }
}

#region Value Comparing

public abstract class DTC_ParamCheck : DTCondition
{
    public String TargetName;
    public DTC_ParamCheck(DecisionTree tree, String targetName)
        : base(tree)
    {
        this.TargetName = targetName;
    }


}
#endregion
