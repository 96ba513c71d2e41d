/*
 * Extension helpers for Transform. They find a component by path, reset or zero the local scale,
 * and collect descendants into lists, sets or string builders that the caller supplies. The
 * recursive helpers visit children in index order, depth first.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class TransformExtend
{
    public static T FindComponentAtPath<T>(this Transform _transform, string _path)
    {
        // Returns default(T) when nothing exists at the path.
        var component = default(T);
        Transform transform = _transform.Find(_path);
        if (transform != null)
            component = transform.GetComponent<T>();
        return component;
    }

    public static void ResetLocalPropertyS(this Transform _transform)
    {
        if (_transform != null)
        {
            _transform.localScale = Vector3.one;
            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
            // Also activates the object, so a reset shows it as well.
            _transform.gameObject.SetActive(true);
        }
    }

    public static void ScaleZero(this Transform _transform)
    {
        if (_transform != null)
            _transform.localScale = Vector3.zero;
    }

    public static void ScaleOne(this Transform _transform)
    {
        if (_transform != null)
            _transform.localScale = Vector3.one;
    }

    public static bool IsZero(this Transform _transform)
    {
        // Uses Vector3's == operator, which Unity evaluates with a small tolerance.
        return _transform.localScale == Vector3.zero;
    }

    /// <summary>
    /// Fills the list with the direct children, in order.
    /// </summary>
    public static void GetChildren(this Transform _transform, List<Transform> children)
    {
        // Existing entries are discarded, so one list can be reused between calls.
        children.Clear();
        for (int i = 0; i < _transform.childCount; i++)
        {
            children.Add(_transform.GetChild(i));
        }
    }

    /// <summary>
    /// Fills the list with every descendant, depth first; the transform itself is not included.
    /// </summary>
    public static void GetChildrenRecursively(this Transform _transform, List<Transform> children)
    {
        children.Clear();
        AddChildrenRecursively(_transform, children);
    }

    private static void AddChildrenRecursively(Transform _transform, List<Transform> children)
    {
        for (int i = 0; i < _transform.childCount; i++)
        {
            Transform child = _transform.GetChild(i);
            children.Add(child);
            // Recursing right after adding gives pre-order: a child, then its whole subtree, then
            // the next sibling.
            AddChildrenRecursively(child, children);
        }
    }

    /// <summary>
    /// Adds every descendant named childName to the set.
    /// </summary>
    public static void FindChildrenRecursively(this Transform _transform, string childName, HashSet<Transform> found)
    {
        // The set is not cleared, the transform's own name is not tested, and the search continues
        // below each match.
        for (int i = 0; i < _transform.childCount; i++)
        {
            Transform child = _transform.GetChild(i);
            if (child.name == childName)
            {
                found.Add(child);
            }
            child.FindChildrenRecursively(childName, found);
        }
    }

    /// <summary>
    /// Appends the names of the descendants down to depthLimit levels, one per line, indented by a
    /// tab per level.
    /// </summary>
    public static void FindChildrenNameRecursivelyLimit(this Transform _transform, StringBuilder names, int depthLimit)
    {
        AppendChildrenNames(_transform, names, 0, depthLimit);
    }

    private static void AppendChildrenNames(Transform _transform, StringBuilder names, int depth, int depthLimit)
    {
        // Depth 0 lists direct children. For example, depthLimit 2 lists children and
        // grandchildren, and 0 or less appends nothing.
        if (depth >= depthLimit)
        {
            return;
        }
        for (int i = 0; i < _transform.childCount; i++)
        {
            Transform child = _transform.GetChild(i);
            // One tab per depth level, so grandchildren get a single tab.
            names.Append('\t', depth).AppendLine(child.name);
            AppendChildrenNames(child, names, depth + 1, depthLimit);
        }
    }

    /// <summary>
    /// True when any direct child is active itself.
    /// </summary>
    public static bool IsAnyChildAcitve(this Transform _transform)
    {
        for (int i = 0; i < _transform.childCount; i++)
        {
            // activeSelf ignores the parent's state, so a child counts even while this transform
            // is inactive.
            if (_transform.GetChild(i).gameObject.activeSelf)
            {
                return true;
            }
        }
        return false;
    }
}
