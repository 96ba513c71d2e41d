/*
 * Turns a leaf into an action: ticking it hands its decision code and optional duration to the
 * tree owner's HandleDecision. It then always reports success, so a sequence continues past it and
 * a selector stops at it.
 */
using UnityEngine;

public class DTDecision : DTLeaf
{
    public EDecisionCode DecisionCode;
    /// <summary>
    /// Null means no duration is passed, and the log strings then omit the "Duration" part.
    /// </summary>
    public float? DecisionDuration;

    public DTDecision(DecisionTree tree, EDecisionCode code, float? duration = null) :
        base(tree)
    {
        DecisionCode = code;
        DecisionDuration = duration;
    }

    public override bool Tick(bool debug)
    {
        if (_tree)
        {
            _tree.Target.HandleDecision(DecisionCode, DecisionDuration);
        }

        if (debug)
        {
            WriteDebugTextToTreeLog(string.Empty);
        }

        // True is returned even when the tree reference is gone and no decision was handled.
        return true;
    }

    public override string CombineLogString(string prefix)
    {
        prefix += "\t";
        return "\n" + prefix + "Decision: " + DecisionCode + (DecisionDuration.HasValue ? " Duration: " + DecisionDuration.Value : string.Empty);
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nDecision: " + Description + " " + DecisionCode + (DecisionDuration.HasValue ? " Duration: " + DecisionDuration.Value : string.Empty);
        _tree.Target.DecisionHistoryLog += newLog;
    }
}
