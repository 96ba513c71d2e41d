// Stand-in for UnityEngine.Plane (Unity engine): a plane as a normal and a distance from the origin.
using System;

namespace UnityEngine
{
    /// <summary>Plane of points p with Dot(normal, p) + distance == 0; the normal's side is in front.</summary>
    [Serializable]
    public struct Plane
    {
        internal Vector3 normal;
        internal float distance;

        internal Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        internal float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
    }
}
