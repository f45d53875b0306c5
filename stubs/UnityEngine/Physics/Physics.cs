// Stand-in for Unity's Physics queries and RaycastHit: geometric answers against the enabled colliders on active objects, honouring layer masks.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        // The hit body's transform, else the collider's, as in Unity.
        public Transform transform { get { return collider != null ? collider.BodyTransform() : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static IEnumerable<Collider> Candidates(int layerMask)
        {
            // Colliders with isTrigger set are returned too, as with Unity's default where queries
            // hit triggers, but this stub has no QueryTriggerInteraction argument to leave them
            // out.
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
        }

        // Nearest first touch of a sphere (radius 0: a point) swept from origin; colliders it starts inside are skipped, as Unity does.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude <= 0f) return false;
            Vector3 d = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Candidates(layerMask))
            {
                PhysicsShape shape = c.WorldShape();
                if (shape.Distance(origin) <= radius) continue;
                if (!shape.Cast(origin, d, radius, out float t, out Vector3 n) || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c };
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
                if (c.WorldShape().Distance(position) <= radius) result.Add(c);
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in Candidates(layerMask))
                if (c.WorldShape().Distance(position) <= radius) return true;
            return false;
        }
    }
}
