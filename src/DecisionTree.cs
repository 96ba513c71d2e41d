/*
 * Runs an AI controller's decision tree on a timer: each tick refreshes the blackboard from the
 * controlled agent, evaluates the root selector, and falls back to a None decision when nothing is
 * satisfied. Decisions are forwarded to the controller, ending the previous decision before
 * starting the new one. The blackboard is filled from the constructor, while Init must run before
 * Tick so the controller reference exists; subclasses customise the keys, the tree and the update.
 */
using System;
using UnityEngine;
using Editor_DecisionTree;


public class DecisionTree
{
    public XWeakRef<AIController> AICtrl { private set; get; }
    public XWeakRef<BaseAgent> TargetAgent { private set; get; }
    public String TreeName;
    public ESideCode SideCode;
    private DTBlackBoard _blackBoard = new DTBlackBoard();
    public DTBlackBoard LocalBlackBoard { get { return _blackBoard; } }

    private DTNode _root;
    /// <summary>
    /// Created on first access whenever the stored node tests false.
    /// </summary>
    public DTNode RootSelector { get { if (!_root) _root = new DTSelector(this); return _root; } }
    private EDecisionCode _prevDecision;
    private float _tickDelay;
    /// <summary>
    /// Read from the global config when the tree is constructed, so the ManagerRoot singleton must
    /// already be available.
    /// </summary>
    public float TickInterval = Singleton<ManagerRoot>.Instance.GlobalCfg.DecisionInterval;
    public float SearchRadius = 8f;

    public bool HasSawEnemy { get; set; }
    /// <summary>
    /// Clamped at zero so repeated subtraction in Tick stops at exactly 0, which is the value Tick
    /// tests for.
    /// </summary>
    public float TickDelay { get { return _tickDelay; } set { _tickDelay = value < 0f ? 0f : value; } }
    public float TotalRuningTime { get; private set; }

    public Vector2 PrevTargetPos;
    private float _tickTimer;

    public String DecisionHistoryLog = String.Empty;

    /// <summary>
    /// InitBlackBoard is virtual, so a subclass override runs here before the subclass constructor
    /// body.
    /// </summary>
    public DecisionTree()
    {
        this.InitBlackBoard();
    }

    public void Init(AIController ctrl)
    {
        this.AICtrl = new XWeakRef<AIController>(ctrl);
        this.TargetAgent = new XWeakRef<BaseAgent>(null);
        this.HasSawEnemy = false;
        this.InitTree();
        this.TotalRuningTime = 0f;
    }

    public void LogTree()
    {
        Debug.Log(this.RootSelector.CombineLogString(String.Empty));
    }

    public virtual void InitBlackBoard()
    {
        this.LocalBlackBoard.Clear();
        //———————————————————自身参数————————————————————
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_HasTarget, false);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_ForbidenDecision, false);
        this.LocalBlackBoard.AddParam<Vector2>(DTBlackBoard.PN_Pos, Vector2.zero);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_HP, 0f);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_HPPercent, 0f);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsSkillCooled01, false);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsSkillCooled02, false);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsSkillCooled03, false);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsGoingToBeAttacked, false);
        //———————————————————目标参数————————————————————
        this.LocalBlackBoard.AddParam<Vector2>(DTBlackBoard.PN_TargetPos, Vector2.zero);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_TargetHP, 0f);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_TargetHPPercent, 0f);
        this.LocalBlackBoard.AddParam<bool>(DTBlackBoard.PN_IsShieldValid, false);
        this.LocalBlackBoard.AddParam<float>(DTBlackBoard.PN_HoriPos, 0f);
    }

    public virtual void UpdateBlackBoard()
    {
        // 自身参数
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_ForbidenDecision, AICtrl.Target.CurrentAgent.IsForbidenDecision);
        this.LocalBlackBoard.SetParam<Vector2>(DTBlackBoard.PN_Pos, AICtrl.Target.CurrentAgent.FeetPos);
        this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_HP, AICtrl.Target.CurrentAgent.Properties.Hp.PropValue);
        this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_HPPercent, AICtrl.Target.CurrentAgent.Properties.Hp.PropPercent);
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_IsGoingToBeAttacked, AICtrl.Target.CurrentAgent.IsSelfGoingToBeAttacked());
        this.LocalBlackBoard.SetParam<bool>(DTBlackBoard.PN_IsShieldValid, AICtrl.Target.CurrentAgent.IsShieldValid);
        this.LocalBlackBoard.SetParam<float>(DTBlackBoard.PN_HoriPos, AICtrl.Target.CurrentAgent.FeetPos.x);
    }

    public virtual void InitTree()
    {
    }

    /// <summary>
    /// Example with TickDelay 0.3 and frames of 0.2: the first frame leaves 0.1, the second clamps
    /// to 0 and starts adding to the interval timer.
    /// </summary>
    public bool Tick(bool debug)
    {
        bool stisfied = false;
        this.TotalRuningTime += Time.deltaTime;
        this.TickDelay -= Time.deltaTime;
        if (this.TickDelay == 0f)
        {
            this._tickTimer += Time.deltaTime;
            if (this._tickTimer >= this.TickInterval)
            {
                // Subtracting rather than resetting keeps the overshoot: interval 0.5 with 0.2
                // frames fires at 0.6 and carries 0.1 into the next period.
                this._tickTimer -= this.TickInterval;
                this.UpdateBlackBoard();
                stisfied = this.RootSelector.Tick(false);
                if (!stisfied)
                    this.HandleDecision(EDecisionCode.None);
            }
        }
        // Recorded every frame, not only on ticks; without a target the previous value is kept.
        this.PrevTargetPos = this.TargetAgent ? this.TargetAgent.Target.FeetPos : this.PrevTargetPos;
        return stisfied;
    }

    /// <summary>
    /// Afterwards the blackboard is empty, so SetParam and GetParam log not-found until
    /// InitBlackBoard runs again.
    /// </summary>
    public void Clear()
    {
        this.AICtrl.SetNewTarget(null);
        this.TargetAgent.SetNewTarget(null);
        this.LocalBlackBoard.Clear();
        this.RootSelector.ClearChildren();
    }

    /// <summary>
    /// The previous decision is closed even if it has the same code as the new one; the record is
    /// updated even when no controller is held.
    /// </summary>
    public void HandleDecision(EDecisionCode dc, float? duration = null)
    {
        if (this.AICtrl)
        {
            this.AICtrl.Target.HandleNewDecision(this._prevDecision, false);
            this.AICtrl.Target.HandleNewDecision(dc, true, duration);
        }
        this._prevDecision = dc;
    }

    /// <summary>
    /// Positive values postpone ticking; a negative total is clamped to zero by the setter.
    /// </summary>
    public void Delay(float delayTime)
    {
        TickDelay += delayTime;
    }

    /// <summary>
    /// Unknown ids log an error and fall back to DT_Simple; either result still needs Init before
    /// ticking.
    /// </summary>
    public static DecisionTree CreateDTWithTypeID(int id)
    {
        DecisionTree dt = null;
        if (ConfigManager.DTDatas.HasId(id))
        {
            var data = ConfigManager.DTDatas.GetData(id);
            dt = data.BuildRuntimeDT();
        }
        else
        {
            Debug.LogError(" AIType " + id + " is not valid");
            dt = new DT_Simple();
        }

        return dt;
    }
}
