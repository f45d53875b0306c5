// Stand-in geometry behind Unity's physics queries: a collider's world box, sphere or capsule, with closest points and (sphere-swept) ray entries.
using System;

namespace UnityEngine
{
    internal sealed class PhysicsShape
    {
        enum Kind { Box, Sphere, Capsule }

        Kind kind;
        Vector3 center, a, b;
        Vector3[] axes;
        float[] half;
        float radius;

        // A box of local center and size, placed by the transform's world position, rotation and lossyScale.
        public static PhysicsShape Box(Transform t, Vector3 localCenter, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            return new PhysicsShape
            {
                kind = Kind.Box,
                center = t.TransformPoint(localCenter),
                axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                half = new[] { Math.Abs(s.x * size.x) * 0.5f, Math.Abs(s.y * size.y) * 0.5f, Math.Abs(s.z * size.z) * 0.5f }
            };
        }

        public static PhysicsShape Sphere(Vector3 c, float r) { return new PhysicsShape { kind = Kind.Sphere, center = c, radius = r }; }

        public static PhysicsShape Capsule(Vector3 p, Vector3 q, float r)
        {
            return new PhysicsShape { kind = Kind.Capsule, a = p, b = q, center = (p + q) * 0.5f, radius = r };
        }

        public Bounds Bounds()
        {
            switch (kind)
            {
                case Kind.Box:
                    Vector3 e = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                        e += new Vector3(Math.Abs(axes[i].x), Math.Abs(axes[i].y), Math.Abs(axes[i].z)) * half[i];
                    return new Bounds(center, e * 2f);
                case Kind.Sphere:
                    return new Bounds(center, Vector3.one * (radius * 2f));
                default:
                    Vector3 r = Vector3.one * radius;
                    Vector3 min = Vector3.Min(a, b) - r, max = Vector3.Max(a, b) + r;
                    return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            switch (kind)
            {
                case Kind.Box:
                    Vector3 q = center;
                    for (int i = 0; i < 3; i++)
                        q += axes[i] * Mathf.Clamp(Vector3.Dot(p - center, axes[i]), -half[i], half[i]);
                    return q;
                case Kind.Sphere:
                    Vector3 d = p - center;
                    return d.magnitude <= radius ? p : center + d.normalized * radius;
                default:
                    Vector3 s = ClosestOnSegment(p, a, b);
                    Vector3 o = p - s;
                    return o.magnitude <= radius ? p : s + o.normalized * radius;
            }
        }

        // Distance from p to the shape's surface when outside, 0 when inside.
        public float Distance(Vector3 p) { return (p - ClosestPoint(p)).magnitude; }

        // Where a sphere of radius r moving from o along unit d first touches the shape (r = 0: a ray).
        // Call only when the start is clear of the shape; hitNormal is the surface normal at the touch.
        public bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 hitNormal)
        {
            t = float.PositiveInfinity;
            hitNormal = Vector3.zero;
            switch (kind)
            {
                case Kind.Sphere:
                    Entry(RaySphere(o, d, center, radius + r), center, ref t, ref hitNormal, o, d);
                    break;
                case Kind.Capsule:
                    RayCapsule(o, d, a, b, radius + r, ref t, ref hitNormal);
                    break;
                default:
                    // The box grown by r is its three slabs each widened along one axis, plus its twelve edges as capsules.
                    for (int k = 0; k < 3; k++)
                    {
                        float[] e = (float[])half.Clone();
                        e[k] += r;
                        RayBox(o, d, e, ref t, ref hitNormal);
                        if (r <= 0f) break;
                    }
                    if (r > 0f)
                        for (int k = 0; k < 3; k++)
                        {
                            int i = (k + 1) % 3, j = (k + 2) % 3;
                            for (int si = -1; si <= 1; si += 2)
                                for (int sj = -1; sj <= 1; sj += 2)
                                {
                                    Vector3 mid = center + axes[i] * (si * half[i]) + axes[j] * (sj * half[j]);
                                    RayCapsule(o, d, mid - axes[k] * half[k], mid + axes[k] * half[k], r, ref t, ref hitNormal);
                                }
                        }
                    break;
            }
            return !float.IsPositiveInfinity(t);
        }

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 s0, Vector3 s1)
        {
            Vector3 ab = s1 - s0;
            float len = Vector3.Dot(ab, ab);
            return len > 0f ? s0 + ab * Mathf.Clamp01(Vector3.Dot(p - s0, ab) / len) : s0;
        }

        // First non-negative entry of the ray into a sphere, or infinity.
        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float bq = Vector3.Dot(oc, d);
            float cq = Vector3.Dot(oc, oc) - r * r;
            float disc = bq * bq - cq;
            if (disc < 0f) return float.PositiveInfinity;
            float t = -bq - (float)Math.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        static void Entry(float candidate, Vector3 from, ref float t, ref Vector3 n, Vector3 o, Vector3 d)
        {
            if (candidate >= t) return;
            t = candidate;
            n = (o + d * candidate - from).normalized;
        }

        static void RayCapsule(Vector3 o, Vector3 d, Vector3 p, Vector3 q, float r, ref float t, ref Vector3 n)
        {
            Entry(RaySphere(o, d, p, r), p, ref t, ref n, o, d);
            Entry(RaySphere(o, d, q, r), q, ref t, ref n, o, d);
            Vector3 ba = q - p, oa = o - p;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            if (baba <= 0f || qa <= 1e-9f * baba) return;
            float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
            float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
            float h = qb * qb - qa * qc;
            if (h < 0f) return;
            float tc = (-qb - (float)Math.Sqrt(h)) / qa;
            float y = baoa + tc * bard;
            if (tc < 0f || y < 0f || y > baba || tc >= t) return;
            t = tc;
            Vector3 hit = o + d * tc;
            n = (hit - ClosestOnSegment(hit, p, q)).normalized;
        }

        void RayBox(Vector3 o, Vector3 d, float[] e, ref float t, ref Vector3 n)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = Vector3.Dot(o - center, axes[i]), di = Vector3.Dot(d, axes[i]);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(oi) > e[i]) return;
                    continue;
                }
                float t1 = (-e[i] - oi) / di, t2 = (e[i] - oi) / di;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin) { tmin = near; normal = di > 0f ? -axes[i] : axes[i]; }
                if (far < tmax) tmax = far;
                if (tmin > tmax) return;
            }
            if (tmin < 0f || tmin >= t) return;
            t = tmin;
            n = normal;
        }
    }
}
