/*
 * Provides single-child wrappers that alter or gate their child's result. Not inverts it, Delay
 * and CoolDown act on a separate tree reference after success, and Log prints a message. In Delay,
 * CoolDown and Log, a missing child counts as success. Their side effects are applied only when a
 * XMath.ChanceCheck roll on DecorateChance passes, while their return value depends on the child
 * (and, for CoolDown, on the timer) and not on that roll.
 */
using UnityEngine;

public abstract class DTDecorator : DTNode
{
    private float _decorateChance = 1f;

    public DTDecorator(DecisionTree tree) :
        base(tree)
    {
        DecorateChance = 1f;
    }

    public DTDecorator(DecisionTree tree, float decorateChance) :
        base(tree)
    {
        DecorateChance = decorateChance;
    }

    /// <summary>
    /// Holds at most one child. AddChild replaces any existing child without clearing it.
    /// </summary>
    public DTNode ChildNode { get; private set; }
    public float DecorateChance
    {
        get
        {
            return _decorateChance;
        }
        set
        {
            // Clamped to the range 0 to 1, so 2 becomes 1 and a negative value becomes 0.
            _decorateChance = Mathf.Clamp01(value);
        }
    }

    public override DTNode AddChild(DTNode node)
    {
        ChildNode = node;
        return node;
    }

    /// <summary>
    /// The argument is ignored, and whatever child is held is dropped.
    /// </summary>
    public override void RemoveChild(DTNode node)
    {
        ChildNode = null;
    }

    public override void ClearChildren()
    {
        if (ChildNode)
        {
            // The grandchildren are cleared before the reference is dropped, so the whole subtree
            // is emptied.
            ChildNode.ClearChildren();
            ChildNode = null;
        }
    }
}

public class DTD_Not : DTDecorator
{
    public DTD_Not(DecisionTree tree, float decorateChance = 1f) :
        base(tree, decorateChance)
    {
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        bool notActive = false;
        if (ChildNode)
        {
            // The child is ticked before the roll, so its side effects happen whether or not the
            // inversion is applied.
            bool result = ChildNode.Tick(debug);
            notActive = XMath.ChanceCheck(DecorateChance);
            // When the roll fails, the child's result passes through unchanged. Without a child
            // the result is false.
            ret = (notActive == true) ? !result : result;
        }

        if (debug)
        {
            WriteDebugTextToTreeLog(notActive + " || return " + ret);
        }

        return ret;
    }

    public override string CombineLogString(string prefix)
    {
        prefix += "\t";
        string ret = "\n" + prefix + "Decorator " + DecorateChance * 100 + "% Not";
        if (ChildNode)
        {
            ret += ChildNode.CombineLogString(prefix);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nDecorate Not: " + Description + " " + DecorateChance * 100 + "%chance ---> " + nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

public class DTD_Delay : DTDecorator
{
    private float _delayTime;
    private XWeakRef<DecisionTree> _dt;

    public DTD_Delay(DecisionTree tree, float delayTime, DecisionTree dt, float decorateChance = 1f) :
        base(tree, decorateChance)
    {
        DelayTime = delayTime;
        _dt = new XWeakRef<DecisionTree>(dt);
    }

    public float DelayTime
    {
        get
        {
            return _delayTime;
        }
        set
        {
            _delayTime = value < 0 ? 0 : value;
        }
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        bool start = false;
        // Short-circuit evaluation means the child is ticked only when present. A missing child
        // counts as success.
        if ((ChildNode == null) || (ChildNode.Tick(debug)))
        {
            start = XMath.ChanceCheck(DecorateChance);
            if (_dt && start)
            {
                // The delay is applied to _dt, the tree given in the constructor, which need not
                // be the tree this node belongs to.
                _dt.Target.Delay(DelayTime);
            }

            // Success is reported whenever the child succeeded, even if the roll failed and no
            // delay was applied.
            ret = true;
        }

        if (debug)
        {
            WriteDebugTextToTreeLog(start + " || return " + ret);
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        string ret = "\n" + prefix + "Decorator " + DecorateChance * 100 + "% Delay: " + DelayTime;
        if (ChildNode)
        {
            ret += ChildNode.CombineLogString(prefix);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nDecorate Delay: " + Description + " " + DecorateChance * 100 + "% delay " + DelayTime + "s ---> " + nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

public class DTD_CoolDown : DTDecorator
{
    private float _coolDown;
    private float _cdTimeMark;
    private XWeakRef<DecisionTree> _dt;

    public DTD_CoolDown(DecisionTree tree, float cd, DecisionTree dt, float decorateChance = 1f) :
        base(tree, decorateChance)
    {
        CoolDown = cd;
        _dt = new XWeakRef<DecisionTree>(dt);
        // Backdating the mark by one full cooldown makes IsCooled true right away. At a running
        // time of 10 with cd 3, the mark is 7, and 10 - 7 = 3 >= 3.
        _cdTimeMark = _dt.Target.TotalRuningTime - cd;
    }

    public float CoolDown
    {
        get
        {
            return _coolDown;
        }
        set
        {
            _coolDown = value < 0 ? 0 : value;
        }
    }

    public bool IsCooled
    {
        get
        {
            // Measured against _dt's TotalRuningTime, so the cooldown follows that tree's running
            // clock.
            return _dt.Target.TotalRuningTime - _cdTimeMark >= CoolDown;
        }
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        bool start = false;

        // While cooling down, the child is not ticked at all and the node returns false.
        if (IsCooled)
        {
            if ((ChildNode == null) || (ChildNode.Tick(debug)))
            {
                start = XMath.ChanceCheck(DecorateChance);
                if (_dt && start)
                {
                    // The cooldown restarts only when the roll passes. A failed roll still returns
                    // true but leaves the node ready for the next tick.
                    _cdTimeMark = _dt.Target.TotalRuningTime;
                }

                ret = true;
            }
        }

        if (debug)
        {
            WriteDebugTextToTreeLog(start + " || return " + ret);
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        string ret = "\n" + prefix + "Decorator " + DecorateChance * 100 + "% Cooldown: " + CoolDown;
        if (ChildNode)
        {
            ret += ChildNode.CombineLogString(prefix);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nDecorate Cooldown: " + Description + " " + DecorateChance * 100 + "% cooldown " + CoolDown + " ---> " + nodeResult;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

public class DTD_Log : DTDecorator
{
    public string LogInfo;

    public DTD_Log(DecisionTree tree, string infoToLog) :
        base(tree)
    {
        LogInfo = infoToLog;
    }

    public override bool Tick(bool debug)
    {
        bool ret = false;
        // The message is printed only when the child is absent or succeeds, and the node's result
        // follows the child's.
        if ((ChildNode == null) || (ChildNode.Tick(debug)))
        {
            Debug.Log(LogInfo);
            ret = true;
        }

        if (debug)
        {
            WriteDebugTextToTreeLog(string.Empty);
        }

        return ret;
    }

    public override string CombineLogString(string prefix = "")
    {
        prefix += "\t";
        string ret = "\n" + prefix + "Log Node: " + LogInfo;
        if (ChildNode)
        {
            ret += ChildNode.CombineLogString(prefix);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nDecorate Cooldown: " + Description + LogInfo;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}
