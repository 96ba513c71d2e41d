/*
 * Defines the leaf conditions of the decision tree. Each Tick reads blackboard parameters, the
 * tree target's agents, or global singletons, and tests them against settings fixed in its
 * constructor. It returns true or false for a parent selector or sequence to act on. In the
 * blackboard-based checks, a missing parameter yields false rather than an exception. When debug
 * is set, most conditions append a line to the tree target's DecisionHistoryLog through
 * WriteDebugTextToTreeLog, while CombineLogString builds a static, tab-indented description used
 * to print the tree's shape.
 */
using UnityEngine;

/// <summary>
/// Compares a float blackboard parameter named by TargetName against Threshold, using the
/// comparison chosen by CompMode.
/// </summary>
public class DTC_FloatCheck : DTC_ParamCheck
{
    public float Threshold;
    public ECompMode CompMode;

    public DTC_FloatCheck(DecisionTree tree, string targetName, float threshold, ECompMode compMode) :
        base(tree, targetName)
    {
        Threshold = threshold;
        CompMode = compMode;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        // GetParam yields a nullable, so an absent parameter leaves ret false instead of comparing
        // against a default of 0.
        float? value = BlackBoard.GetParam<float>(TargetName);
        if (value != null)
        {
            // The blackboard value is the left operand and Threshold the right, so for a "greater"
            // mode a stored 5 against Threshold 3 tests 5 against 3.
            ret = XMath.CompareValues(value.Value, Threshold, CompMode);
        }

        if (debug)
        {
            WriteDebugTextToTreeLog(ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix)
    {
        // Each nesting level adds one tab to the prefix, so a child printed by a parent at depth 2
        // is indented three tabs.
        prefix += "\t";
        return "\n" + prefix + "Condition Float: " + TargetName + " " + CompMode + " " + Threshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Float: " + Description + "\t\t";
        // The parameter is read again here rather than passed in from Tick, so the logged value is
        // whatever the blackboard holds at log time.
        float? value = BlackBoard.GetParam<float>(TargetName);
        if (value != null)
        {
            // When the parameter is missing, only the description is logged, without the value or
            // the result.
            newLog += TargetName + ": " + value.Value + " " + CompMode + " " + Threshold + " ---> " + nodeResult;
        }

        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Integer counterpart of the float check, reading an int parameter and comparing it with an int
/// Threshold.
/// </summary>
public class DTC_IntCheck : DTC_ParamCheck
{
    public int Threshold;
    public ECompMode CompMode;
    public DTC_IntCheck(DecisionTree tree, string targetName, int threshold, ECompMode compMode) :
        base(tree, targetName)
    {
        Threshold = threshold;
        CompMode = compMode;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        // A missing int parameter gives null, and the check then returns false.
        int? value = BlackBoard.GetParam<int>(TargetName);
        if (value != null)
        {
            ret = XMath.CompareValues(value.Value, Threshold, CompMode);
        }
        if (debug)
        {
            WriteDebugTextToTreeLog(ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix)
    {
        prefix += "\t";
        return "\n" + prefix + "Condition Integer: " + TargetName + " " + CompMode + " " + Threshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Int: " + Description + "\t\t";
        int? value = BlackBoard.GetParam<int>(TargetName);
        if (value != null)
        {
            newLog += TargetName + ": " + value.Value + " " + CompMode + " " + Threshold + " ---> " + nodeResult;
        }

        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Passes when a bool blackboard parameter equals Threshold. The default of true makes it a plain
/// "is this flag set" test.
/// </summary>
public class DTC_BoolCheck : DTC_ParamCheck
{
    public bool Threshold;
    public DTC_BoolCheck(DecisionTree tree, string targetName, bool threshold = true) :
        base(tree, targetName)
    {
        Threshold = threshold;
    }

    public override bool Tick(bool debug)
    {
        bool? value = BlackBoard.GetParam<bool>(TargetName);
        // A missing parameter is always false, even when Threshold is false. An absent flag
        // therefore does not count as "false".
        bool ret = value != null ? (Threshold == value.Value ? true : false) : false;
        if (debug)
        {
            WriteDebugTextToTreeLog(ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix)
    {
        prefix += "\t";
        return "\n" + prefix + "Condition Bool: " + TargetName + " is " + Threshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Bool: " + Description + "\t\t";
        bool? value = BlackBoard.GetParam<bool>(TargetName);
        if (value != null)
        {
            newLog += TargetName + ": " + value.Value + " == " + Threshold + " ---> " + nodeResult;
        }

        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Succeeds at random, using Chance as the probability passed to XMath.ChanceCheck. It reads no
/// blackboard state.
/// </summary>
public class DTC_RandomChance : DTCondition
{
    private float _chance;

    public DTC_RandomChance(DecisionTree tree, float chance) :
        base(tree)
    {
        Chance = chance;
    }

    public float Chance
    {
        get
        {
            return _chance;
        }
        set
        {
            // Clamps to the range 0 to 1, so 1.5 is stored as 1 and -0.2 as 0. The constructor
            // goes through this setter as well.
            _chance = Mathf.Clamp01(value);
        }
    }

    public override bool Tick(bool debug)
    {
        // A new roll is made on every Tick, so the same node can pass on one tick and fail on the
        // next.
        bool ret = XMath.ChanceCheck(Chance);

        if (debug)
        {
            WriteDebugTextToTreeLog(ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        // Shown as a percentage, so a Chance of 0.25 prints as 25%.
        return "\n" + prefix + "Condition random chance : " + (Chance * 100) + "%";
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Chance: " + Description + "\t\t";
        newLog += "Chance check: " + Chance + " ---> " + nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Tests the absolute horizontal distance between the blackboard's "position" and "targetPosition"
/// vectors against DistanceThreshold.
/// </summary>
public class DTC_HoriDistanceToTarget : DTCondition
{
    public ECompMode CompMode;
    public float DistanceThreshold;

    public DTC_HoriDistanceToTarget(DecisionTree tree, ECompMode compMode, float distance = 1.0f) :
        base(tree)
    {
        CompMode = compMode;
        DistanceThreshold = distance;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        Vector2? targetPosition = BlackBoard.GetParam<Vector2>("targetPosition");
        Vector2? position = BlackBoard.GetParam<Vector2>("position");
        // Starts at 0, so the debug text shows a distance of 0 when either position is missing.
        float distanceHori = 0f;

        if ((targetPosition != null) && (position != null))
        {
            Vector2 targetPos = targetPosition.Value;
            Vector2 pos = position.Value;
            // Only x is used, so (2,0) against (5,10) gives 3 regardless of height.
            distanceHori = Mathf.Abs(targetPos.x - pos.x);
            ret = XMath.CompareValues(distanceHori, DistanceThreshold, CompMode);
        }
        if (debug)
        {
            // The full comparison text is built here and passed as nodeResult, because
            // WriteDebugTextToTreeLog in these distance nodes only appends what it is given.
            WriteDebugTextToTreeLog("Hori Distance: " + distanceHori + " " + CompMode + " " + DistanceThreshold + " ---> " + ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Condition horizontal distance to target : " + XMath.ConvertCompMode2SignString(CompMode) + DistanceThreshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Hori Distance To Target: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Same as the horizontal check but on the y axis.
/// </summary>
public class DTC_VertDistanceToTarget : DTCondition
{
    public ECompMode CompMode;
    public float DistanceThreshold;

    public DTC_VertDistanceToTarget(DecisionTree tree, ECompMode compMode, float distance = 1.0f) :
        base(tree)
    {
        CompMode = compMode;
        DistanceThreshold = distance;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        Vector2? targetPosition = BlackBoard.GetParam<Vector2>("targetPosition");
        Vector2? position = BlackBoard.GetParam<Vector2>("position");
        float distanceVert = 0f;

        if ((targetPosition != null) && (position != null))
        {
            Vector2 targetPos = targetPosition.Value;
            Vector2 pos = position.Value;
            // Only y is used, so (0,1) against (7,4) gives 3.
            distanceVert = Mathf.Abs(targetPos.y - pos.y);
            ret = XMath.CompareValues(distanceVert, DistanceThreshold, CompMode);
        }

        if (debug)
        {
            WriteDebugTextToTreeLog("Vert Distance: " + distanceVert + " " + CompMode + " " + DistanceThreshold + " ---> " + ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Condition vertical distance to target : " + XMath.ConvertCompMode2SignString(CompMode) + DistanceThreshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Vert Distance To Target: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Tests the straight-line distance to the target, but only while the blackboard's "HasTarget" flag
/// is present and true.
/// </summary>
public class DTC_DistanceToTarget : DTCondition
{
    public ECompMode CompMode;
    public float DistanceThreshold;

    public DTC_DistanceToTarget(DecisionTree tree, ECompMode compMode, float distance) :
        base(tree)
    {
        CompMode = compMode;
        DistanceThreshold = distance;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        bool? hasTarget = BlackBoard.GetParam<bool>("HasTarget");
        Vector2? targetPosition = BlackBoard.GetParam<Vector2>("targetPosition");
        Vector2? position = BlackBoard.GetParam<Vector2>("position");
        float distanceSqrt = 0;

        // If HasTarget is missing or false, the result is false even when both positions exist.
        if ((hasTarget != null) && (hasTarget.Value == true))
        {
            if ((targetPosition != null) && (position != null))
            {
                Vector2 targetPos = targetPosition.Value;
                Vector2 pos = position.Value;
                // Squared distances avoid a square root on every tick. Positions (0,0) and (3,4)
                // give 25, which is compared with a Threshold of 5 squared, also 25.
                distanceSqrt = Vector2.SqrMagnitude(targetPos - pos);
                // Squaring the threshold also turns a negative value positive, so -2 behaves like
                // 2.
                ret = XMath.CompareValues(distanceSqrt, DistanceThreshold * DistanceThreshold, CompMode);
            }
        }

        if (debug)
        {
            // The square root is taken only for the log, so the example above is printed as
            // "Distance: 5".
            WriteDebugTextToTreeLog("Distance: " + Mathf.Sqrt(distanceSqrt) + " " + CompMode + " " + DistanceThreshold + " ---> " + ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Condition distance to target : " + XMath.ConvertCompMode2SignString(CompMode) + DistanceThreshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Distance To Target: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Compares the signed vertical gap (own y minus target y) with Threshold. Unlike the distance
/// checks, it tells above from below.
/// </summary>
public class DTC_AltitudeFromTarget : DTCondition
{
    public ECompMode CompMode;
    public float Threshold;

    public DTC_AltitudeFromTarget(DecisionTree tree, ECompMode compMode, float threshold) :
        base(tree)
    {
        CompMode = compMode;
        Threshold = threshold;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        Vector2? targetPosition = BlackBoard.GetParam<Vector2>("targetPosition");
        Vector2? position = BlackBoard.GetParam<Vector2>("position");
        float gap = 0f;

        if ((targetPosition != null) && (position != null))
        {
            Vector2 targetPos = targetPosition.Value;
            // Own y of 5 and target y of 2 give +3, and swapping them gives -3, so CompMode and
            // Threshold must account for the sign.
            gap = position.Value.y - targetPos.y;
            ret = XMath.CompareValues(gap, Threshold, CompMode);
        }

        if (debug)
        {
            WriteDebugTextToTreeLog("Altitude Gap: " + gap + " " + CompMode + " " + Threshold + " ---> " + ret.ToString());
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Altitude from target : " + XMath.ConvertCompMode2SignString(CompMode) + Threshold;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Altitude from target: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Compares the signed horizontal gap (own x minus target x) with Threshold, so it tells left from
/// right.
/// </summary>
public class DTC_HoriGapFromTarget : DTCondition
{
    public ECompMode CompMode;
    public float Threshold;

    public DTC_HoriGapFromTarget(DecisionTree tree, ECompMode compMode, float threshold) :
        base(tree)
    {
        CompMode = compMode;
        Threshold = threshold;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Horizontal gap to target : " + XMath.ConvertCompMode2SignString(CompMode) + Threshold;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        Vector2? targetPosition = BlackBoard.GetParam<Vector2>("targetPosition");
        Vector2? position = BlackBoard.GetParam<Vector2>("position");
        float gap = 0f;

        if ((targetPosition != null) && (position != null))
        {
            Vector2 targetPos = targetPosition.Value;
            // Own x of 1 and target x of 4 give -3, meaning this agent is to the left of the
            // target.
            gap = position.Value.x - targetPos.x;
            ret = XMath.CompareValues(gap, Threshold, CompMode);
        }

        if (debug)
        {
            WriteDebugTextToTreeLog("Horizontal Gap: " + gap + " " + CompMode + " " + Threshold + " ---> " + ret.ToString());
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCondition Horizontal Gap to target: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Checks whether an ability manager has, or lacks, the mark named MarkName. The manager is either
/// the player's current agent's, or that of the tree target's current target agent.
/// </summary>
public class DTC_CheckAbilityMark : DTCondition
{
    public bool CheckPlayer = false;
    public string MarkName = string.Empty;
    public bool IfHasMark = true;

    public DTC_CheckAbilityMark(DecisionTree tree, string markName, bool ifHasMark, bool checkPlayer) :
        base(tree)
    {
        MarkName = markName;
        IfHasMark = ifHasMark;
        CheckPlayer = checkPlayer;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Check Ability Mark : " + (IfHasMark ? "Has" : "Dose Not Have") + MarkName;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;

        if (_tree)
        {
            AbilityManager mgr = null;
            if (CheckPlayer)
            {
                // With CheckPlayer set, the tree's own target is ignored and the player controller
                // from the BattleManager2D singleton is read.
                mgr = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr;
            }
            else
            {
                var target = _tree.Target.TargetAgent.Target;
                // When there is no current target, mgr stays null and the check returns false.
                mgr = target ? target.AbilityMgr : null;
            }

            if (mgr != null)
            {
                // The two cases call separate manager methods, HasAbilityMark and
                // DoseNotHaveAbilityMark, rather than negating one result.
                ret = IfHasMark ? mgr.HasAbilityMark(MarkName) : mgr.DoseNotHaveAbilityMark(MarkName);

                // Logging sits inside the manager check, so a tick with no manager writes nothing
                // to the history log.
                if (debug)
                {
                    WriteDebugTextToTreeLog((IfHasMark ? "Has " : "Dose Not Have ") + MarkName + " ---> " + ret.ToString());
                }
            }
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nCheck Ability Mark: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Passes when whether the tree owner's mob has recovered (RecoverCount above 0) matches
/// ValidValue.
/// </summary>
public class DTC_IsRecovered : DTCondition
{
    bool ValidValue = true;

    public DTC_IsRecovered(DecisionTree tree, bool validValue) :
        base(tree)
    {
        ValidValue = validValue;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + (ValidValue ? "Is recovered" : "Is Not recovered");
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;

        if (_tree)
        {
            // The `as` cast gives null for an agent that is not a MobAgent, and ret then stays
            // false.
            MobAgent target = _tree.Target.AICtrl.Target.CurrentAgent as MobAgent;
            if (target)
            {
                // RecoverCount 2 with ValidValue false gives true == false, so the result is
                // false.
                ret = (target.MonsterProp.RecoverCount > 0) == ValidValue ? true : false;
            }

            if (debug)
            {
                WriteDebugTextToTreeLog(" ---> " + ret.ToString());
            }
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nIs recovered: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Passes when the tree owner's current agent has a stack of buff BuffId and Threshold is true, or
/// has none and Threshold is false.
/// </summary>
public class DTC_BuffCheck : DTCondition
{
    public int BuffId;
    public bool Threshold = true;

    public DTC_BuffCheck(DecisionTree tree, int buffId, bool threshold) :
        base(tree)
    {
        BuffId = buffId;
        Threshold = threshold;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Buff check: " + (Threshold ? "has buff " : " dosn't have buff ") + BuffId;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;

        if (_tree)
        {
            var cnt = _tree.Target.AICtrl.Target.CurrentAgent.AbilityMgr.GetBuffStackCount(BuffId);
            var b = cnt > 0;
            // This is an equality test between b and Threshold. A count of 0 with Threshold false
            // gives true.
            ret = (b && Threshold) || (!b && !Threshold);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nBuff check: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Tests whether the current target stands behind the tree owner's agent, judged by feet x position
/// and facing direction, and compares that with IsOnBack.
/// </summary>
public class DTC_TargetOnWhitchSide : DTCondition
{
    public bool IsOnBack = true;

    public DTC_TargetOnWhitchSide(DecisionTree tree, bool isOnBack) :
        base(tree)
    {
        IsOnBack = isOnBack;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + (IsOnBack == true ? "Target is on back" : " Target is NOT on back");
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;

        if (_tree)
        {
            var target = _tree.Target.TargetAgent.Target;
            if (target)
            {
                var myself = _tree.Target.AICtrl.Target.CurrentAgent;
                // Equal x positions count as "not right side", so a target directly level is
                // treated as on the left.
                var isRightSide = target.FeetPos.x > myself.FeetPos.x;
                // The target is behind when it is right of an agent facing left, or left of an
                // agent facing right. For example, target x 5, own x 3, facing left gives on back.
                var isOnBack = (isRightSide && !myself.IsFacingRight) || (!isRightSide && myself.IsFacingRight);
                ret = isOnBack == IsOnBack;
            }

            if (debug)
            {
                WriteDebugTextToTreeLog(" ---> " + ret.ToString());
            }
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nIs target on back side: " + Description + "\t\t";
        newLog += nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

/// <summary>
/// Compares the current protagonist save's difficulty with Difficulty, using CompMode.
/// </summary>
public class DTC_DifficultyCheck : DTCondition
{
    public ECompMode CompMode;
    public int Difficulty = 1;

    public DTC_DifficultyCheck(DecisionTree tree, int difficulty, ECompMode compMode) :
        base(tree)
    {
        Difficulty = difficulty;
        CompMode = compMode;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        return "\n" + prefix + "Game difficulty " + CompMode + " " + Difficulty;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;

        // Difficulty is read from SaveDataManager on every tick, so a change to the save takes
        // effect on the next evaluation.
        var curDifficulty = Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty;
        // The current difficulty is the left operand, so a "greater" mode with Difficulty 1 passes
        // for saved difficulty 2.
        ret = XMath.CompareValues(curDifficulty, Difficulty, CompMode);

        if (debug)
        {
            WriteDebugTextToTreeLog(ret.ToString());
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nDifficulty check: " + Description + "\t\t";

        var curDifficulty = Singleton<SaveDataManager>.Instance.CurrProtagData.Difficulty;
        newLog += "Difficulty: " + curDifficulty + " " + CompMode + " " + Difficulty + " ---> " + nodeResult;

        _tree.Target.DecisionHistoryLog += newLog;
    }
}
