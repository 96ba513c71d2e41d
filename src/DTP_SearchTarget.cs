/*
 * Decision-tree probe that finds the closest enemy or ally around the owner's agent, makes it the
 * owner's target, and records the result on the owner's local blackboard. Tick succeeds only when
 * a target exists. While control is forbidden, it returns true without searching. Debug text is
 * appended to the owner's decision history log.
 */
using UnityEngine;

// ============================================================
//
//  查找Target
//	查找完毕以后会更改Decision Tree Owner的Target.
//
// ============================================================
public class DTP_SearchTarget : DTProbe
{	
    /// <summary>
    /// When false, the search passes the opposite side code plus the owner's own agent, which is
    /// the friend-finding mode.
    /// </summary>
    public bool LookingForEnemy = true;

    public DTP_SearchTarget(DecisionTree tree, bool lookingForEnemy) : base(tree)
    {
        this.LookingForEnemy = lookingForEnemy;
    }

    public override bool Tick(bool debug)
    {
        if (!Singleton<ManagerRoot>.Instance.GM.ForbidControl)
        {
            var seekingRadius = _tree.Target.SearchRadius;
            // Once an enemy has been seen during a battle, the radius becomes infinite, so
            // distance no longer limits the search.
            if (Singleton<BattleManager2D>.Instance.IsInBattle && _tree.Target.HasSawEnemy)
                seekingRadius = float.PositiveInfinity;
            
            if (LookingForEnemy)
            {
                var foundEnemy = Singleton<BattleManager2D>.Instance.GetClosestEnemy(
                    _tree.Target.AICtrl.Target.CurrentAgent.CenterPos, seekingRadius,
                    _tree.Target.SideCode, true, true);
                _tree.Target.TargetAgent.SetNewTarget(foundEnemy);
                // Clearing this when nothing is found restores the finite radius on the next tick.
                _tree.Target.HasSawEnemy = foundEnemy != null;
            }
            else
            {
                BaseAgent friend = Singleton<BattleManager2D>.Instance.GetClosestEnemy(
                    _tree.Target.AICtrl.Target.CurrentAgent.CenterPos, seekingRadius,
                    XUtil.GetOppositeSideCode(_tree.Target.SideCode), true, true, _tree.Target.AICtrl.Target.CurrentAgent);
                _tree.Target.TargetAgent.SetNewTarget(friend);
            }

            // Success is read back from TargetAgent after SetNewTarget, not from the raw search
            // result.
            var foundTarget = _tree.Target.TargetAgent ? true : false;

            _tree.Target.LocalBlackBoard.SetParam("HasTarget", foundTarget);
            // On failure, earlier targetPosition and HP entries are left unchanged.
            if (foundTarget) {
                _tree.Target.LocalBlackBoard.SetParam("targetPosition", _tree.Target.TargetAgent.Target.FeetPos);
                _tree.Target.LocalBlackBoard.SetParam("targetHP", _tree.Target.TargetAgent.Target.Properties.Hp.PropValue);
                _tree.Target.LocalBlackBoard.SetParam("targetHPPercent", _tree.Target.TargetAgent.Target.Properties.Hp.PropPercent);
            }

            if (debug)
            {
                WriteDebugTextToTreeLog(foundTarget ? "Found" : "Not Found");
            }

            return foundTarget;
        }
        else
        {
            // Nothing is searched and the target and blackboard keep their old values.
            return true;
        }    
    }

    public override string CombineLogString(string prefix = "")
    {
        // The extra tab indents this probe one level below its caller.
        prefix += "\t";

        return "\n" + prefix + "Probe: " + (LookingForEnemy ? "Looking For Enemy." : "Looking For Friend.");
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        var logText = "\nProbe: " + Description + " " + (LookingForEnemy ? "Looking For Enemy." : "Looking For Friend.") + " ---> " + nodeResult;

        _tree.Target.DecisionHistoryLog += logText;
    }
}
