// Stand-in for Unity's GeometryUtility and Plane: a camera's six frustum planes and the test of a box against them.
namespace UnityEngine
{
    // The points p with Dot(normal, p) + distance == 0; normal is unit length.
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal, point) + distance; }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far, with normals pointing into the frustum, as Unity orders them.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, forward = t.forward, right = t.right, up = t.up;
            var planes = new Plane[6];
            if (camera.orthographic)
            {
                float halfHeight = camera.orthographicSize, halfWidth = halfHeight * camera.aspect;
                planes[0] = new Plane(right, p - right * halfWidth);
                planes[1] = new Plane(-right, p + right * halfWidth);
                planes[2] = new Plane(up, p - up * halfHeight);
                planes[3] = new Plane(-up, p + up * halfHeight);
            }
            else
            {
                float tanY = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad * 0.5f), tanX = tanY * camera.aspect;
                planes[0] = Side(p, forward - right * tanX, up, forward);
                planes[1] = Side(p, forward + right * tanX, up, forward);
                planes[2] = Side(p, forward - up * tanY, right, forward);
                planes[3] = Side(p, forward + up * tanY, right, forward);
            }
            planes[4] = new Plane(forward, p + forward * camera.nearClipPlane);
            planes[5] = new Plane(-forward, p + forward * camera.farClipPlane);
            return planes;
        }

        // The plane through the apex containing edge and along, turned to face inside.
        static Plane Side(Vector3 apex, Vector3 edge, Vector3 along, Vector3 inside)
        {
            Vector3 n = Vector3.Cross(along, edge).normalized;
            float towardInside = Vector3.Dot(n, inside - edge.normalized * Vector3.Dot(inside, edge.normalized));
            if (towardInside < 0f) n = -n;
            return new Plane(n, apex);
        }

        // False only when the box lies wholly outside one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }
}
