/*
 * Fallback decision tree with a reduced blackboard and two branches: one for when decisions are
 * forbidden, one for when there is no target. Each update copies the agent's own state and, when a
 * target is held, the target's state into the blackboard.
 */
using UnityEngine;

public class DT_Simple : DecisionTree
{
    public DT_Simple()
    {
    }

    /// <summary>
    /// Unlike the base version it registers no skill-cooldown keys and does not clear first; it
    /// runs from the base constructor on a fresh blackboard, so AddParam meets no duplicates.
    /// </summary>
    public override void InitBlackBoard()
    {
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_HasTarget, false);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_ForbidenDecision, false);
        this.LocalBlackBoard.AddParam<Vector2>(DTBlackBoard.PN_Pos, Vector2.zero);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_HP, 0f);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_HPPercent, 0f);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsGoingToBeAttacked, false);
        //———————————————————目标参数————————————————————
        this.LocalBlackBoard.AddParam<Vector2>(DTBlackBoard.PN_TargetPos, Vector2.zero);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_TargetHP, 0f);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_TargetHPPercent, 0f);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsShieldValid, false);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_HoriPos, 0f);
    }

    public override void InitTree()
    {
        // Branches are added to the root selector in this order, so the forbidden-decision check
        // comes before the no-target branch.
        DTNode forbiddenCheck = this.RootSelector.AddChild(new DTSequence(this));
        forbiddenCheck.AddChild(new DTC_BoolCheck(this, DTBlackBoard.PN_ForbidenDecision, true));
        forbiddenCheck.AddChild(new DTD_Delay(this, Singleton<ManagerRoot>.Instance.GlobalCfg.DecisionInterval, this,1f));

        DTNode spawnHumans = this.RootSelector.AddChild(new DTSequence(this));
        spawnHumans.AddChild(new DTC_BoolCheck(this, DTBlackBoard.PN_HasTarget, false));
        spawnHumans.AddChild(new DTDecision(this, EDecisionCode.None));
    }

    public override void UpdateBlackBoard()
    {
        // 自身参数
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_ForbidenDecision, this.AICtrl.Target.CurrentAgent.IsForbidenDecision);
        this.LocalBlackBoard.SetParam<Vector2>(DTBlackBoard.PN_Pos, this.AICtrl.Target.CurrentAgent.FeetPos);
        this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_HP, this.AICtrl.Target.CurrentAgent.Properties.Hp.PropValue);
        this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_HPPercent, this.AICtrl.Target.CurrentAgent.Properties.Hp.PropPercent);
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_IsGoingToBeAttacked, this.AICtrl.Target.CurrentAgent.IsSelfGoingToBeAttacked());
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_IsShieldValid, AICtrl.Target.CurrentAgent.IsShieldValid);
        this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_HoriPos,AICtrl.Target.CurrentAgent.FeetPos.x);
        // 目标参数
        bool hasTarget = TargetAgent;
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_HasTarget, hasTarget);
        // Target keys are written only while a target exists, so after losing it they keep the
        // last seen values until a new target appears.
        if (hasTarget)
        {
            this.LocalBlackBoard.SetParam<Vector2>(DTBlackBoard.PN_TargetPos, this.TargetAgent.Target.FeetPos);
            this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_TargetHP, this.TargetAgent.Target.Properties.Hp.PropValue);
            this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_TargetHPPercent, this.TargetAgent.Target.Properties.Hp.PropPercent);
        }
    }
}
