using UnityEngine;

public static class TransformExtend
{
    public static T FindComponentAtPath<T>(this Transform _transform, string _path)
    {
        // Returns default(T) when the path does not resolve.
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
            // Resets scale, position and rotation, then activates the object; a null transform is
            // ignored.
            _transform.localScale = Vector3.one;
            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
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
        // Exact comparison, so a very small scale that is not zero counts as non-zero.
        return _transform.localScale == Vector3.zero;
    }
}
