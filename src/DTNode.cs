/*
 * Lays out the base node hierarchy of the decision tree. Composites keep an ordered list of
 * children; selectors tick them until the first success, and sequences until the first failure.
 * Leaves reject children. Every node holds its owning tree through an XWeakRef, which its
 * debug-log methods use to reach the tree target's DecisionHistoryLog. An implicit bool conversion
 * lets code write `if (node)` as a null test.
 */
using UnityEngine;
using System.Collections.Generic;

/************************************************************************/
/*  Base classes                                                        */
/************************************************************************/

public abstract class DTNode
{
    public string Description;//不会用到的但是可以用来debug的

    public DTNode(DecisionTree tree)
    {
        // The field initializer for _tree runs before this constructor body, so the reference
        // exists here and is only retargeted.
        _tree.SetNewTarget(tree);
    }

    public abstract bool Tick(bool debug);
    public abstract DTNode AddChild(DTNode node);
    public abstract void RemoveChild(DTNode node);
    public abstract void ClearChildren();
    public abstract string CombineLogString(string prefix = "");
    public abstract void WriteDebugTextToTreeLog(string nodeResult = "");

    protected XWeakRef<DecisionTree> _tree = new XWeakRef<DecisionTree>(null);

    public static implicit operator bool(DTNode node)
    {
        // This is a reference comparison, so it reports only whether the node is null.
        return node != null ? true : false;
    }
}

public abstract class DTCompsite : DTNode
{
    public DTCompsite(DecisionTree tree) : 
        base(tree)
    {
        ChildNodes = new LinkedList<DTNode>();
    }

    public LinkedList<DTNode> ChildNodes { get; private set; }

    public override DTNode AddChild(DTNode node)
    {
        // Children are appended and later ticked in insertion order. The same node can be added
        // twice.
        ChildNodes.AddLast(node);
        return node;
    }

    public override void RemoveChild(DTNode node)
    {
        // LinkedList.Remove drops only the first occurrence, so a node added twice stays once.
        ChildNodes.Remove(node);
    }

    public override void ClearChildren()
    {
        var enumerator = ChildNodes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Each child's subtree is cleared depth-first before the list itself is emptied.
            enumerator.Current.ClearChildren();
        }

        ChildNodes.Clear();
    }
}

public class DTSelector : DTCompsite
{
    public DTSelector (DecisionTree tree) :
        base(tree)
    {
    }

    public override bool Tick(bool debug)
    {
        if (debug)
        {
            // The selector logs itself before ticking children, so its line comes ahead of theirs
            // in the history.
            WriteDebugTextToTreeLog(string.Empty);
        }

        var enumerator = ChildNodes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // The first child to return true ends the loop, and later children are not ticked. An
            // empty selector returns false.
            if(enumerator.Current.Tick(debug))
            {
                return true;
            }
        }

        return false;
    }

    public override string CombineLogString(string prefix)
    {
        prefix += "\t";
        string ret = "\n" + prefix + "Selector";
        var enumerator = ChildNodes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            ret += enumerator.Current.CombineLogString(prefix);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nSelector: " + Description;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

public class DTSequence : DTCompsite
{
    public DTSequence (DecisionTree tree) :
        base(tree)
    {
    }

    public override bool Tick(bool debug)
    {
        if (debug)
        {
            WriteDebugTextToTreeLog(string.Empty);
        }

        var enumerator = ChildNodes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // The first child to return false ends the loop, and later children are not ticked. An
            // empty sequence returns true.
            if(!enumerator.Current.Tick(debug))
            {
                return false;
            }
        }

        return true;
    }

    public override string CombineLogString(string prefix)
    {
        prefix += "\t";
        string ret = "\n" + prefix + "Sequnce";
        var enumerator = ChildNodes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            ret += enumerator.Current.CombineLogString(prefix);
        }

        return ret;
    }

    public override void WriteDebugTextToTreeLog(string nodeResult = "")
    {
        string newLog = "\nSequnce: " + Description;
        _tree.Target.DecisionHistoryLog += newLog;
    }
}

public abstract class DTLeaf : DTNode
{
    public DTLeaf(DecisionTree tree) :
        base(tree)
    {
    }

    public override DTNode AddChild(DTNode node)
    {
        // Leaves log an error and return null instead of throwing, so a caller chaining on the
        // returned node gets null.
        Debug.LogError("[DT] Leaf Node can't have child.");
        return null;
    }

    public override void RemoveChild(DTNode node)
    {
        Debug.LogError("[DT] Leaf Node dosn't have child.");
    }

    public override void ClearChildren()
    {
    }
}

public abstract class DTProbe : DTLeaf
{
    public DTProbe(DecisionTree tree) :
        base(tree)
    {
    }
}
