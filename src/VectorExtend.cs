/*
 * Tests each component separately against 1e-05 in absolute value, rather than the vector's
 * length.
 */
using UnityEngine;

public static class VectorExtend
{
    public static bool IsNearZero(this Vector2 value)
    {
        return Mathf.Abs(value.x) < 1e-05f && Mathf.Abs(value.y) < 1e-05f;
    }

    public static bool IsNearZero(this Vector3 value)
    {
        return Mathf.Abs(value.x) < 1e-05f && Mathf.Abs(value.y) < 1e-05f && Mathf.Abs(value.z) < 1e-05f;
    }
}
