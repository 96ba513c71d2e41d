// Stand-in for UnityEngine.GeometryUtility (Unity engine): camera frustum planes and a box-in-frustum test.
namespace UnityEngine
{
    /// <summary>Frustum plane arithmetic.</summary>
    public static class GeometryUtility
    {
        /// <summary>Fills planes[0..5] with the camera's left, right, bottom, top, near and far planes, normals inward.</summary>
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            Transform t = camera.transform;
            Quaternion rot = t.rotation;
            Vector3 p = t.position, r = rot * Vector3.right, u = rot * Vector3.up, f = rot * Vector3.forward;
            if (camera.orthographic)
            {
                float hh = camera.orthographicSize, hw = hh * camera.aspect;
                planes[0] = new Plane(r, p - r * hw);
                planes[1] = new Plane(-r, p + r * hw);
                planes[2] = new Plane(u, p - u * hh);
                planes[3] = new Plane(-u, p + u * hh);
            }
            else
            {
                float ty = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tx = ty * camera.aspect;
                planes[0] = new Plane(r + f * tx, p);
                planes[1] = new Plane(-r + f * tx, p);
                planes[2] = new Plane(u + f * ty, p);
                planes[3] = new Plane(-u + f * ty, p);
            }
            planes[4] = new Plane(f, p + f * camera.nearClipPlane);
            planes[5] = new Plane(-f, p + f * camera.farClipPlane);
        }

        /// <summary>True unless the box lies wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(c) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
