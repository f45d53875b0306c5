// Stand-in for Unity's Collider, BoxCollider, SphereCollider and CapsuleCollider: shapes placed by their transform, for bounds and Physics queries.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The attached body's transform, else the collider's: what a hit or a collision reports, as in Unity.
        internal Transform BodyTransform()
        {
            Rigidbody body = attachedRigidbody;
            return body != null ? body.transform : transform;
        }

        // Empty while the collider is disabled or its object inactive, as in Unity.
        public Bounds bounds
        {
            get { return enabled && gameObject.activeInHierarchy ? WorldShape().Bounds() : new Bounds(Vector3.zero, Vector3.zero); }
        }

        internal abstract PhysicsShape WorldShape();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override PhysicsShape WorldShape() { return PhysicsShape.Box(transform, center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return PhysicsShape.Sphere(transform.TransformPoint(center), Mathf.Abs(radius) * scale);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        // 0, 1, 2: the capsule's height runs along local X, Y or Z.
        public int direction = 1;

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float sx = Mathf.Abs(s.x), sy = Mathf.Abs(s.y), sz = Mathf.Abs(s.z);
            Vector3 axis;
            float axisScale, radiusScale;
            if (direction == 0) { axis = Vector3.right; axisScale = sx; radiusScale = Mathf.Max(sy, sz); }
            else if (direction == 2) { axis = Vector3.forward; axisScale = sz; radiusScale = Mathf.Max(sx, sy); }
            else { axis = Vector3.up; axisScale = sy; radiusScale = Mathf.Max(sx, sz); }
            float worldRadius = Mathf.Abs(radius) * radiusScale;
            float halfSegment = Mathf.Max(0f, Mathf.Abs(height) * axisScale * 0.5f - worldRadius);
            Vector3 c = transform.TransformPoint(center);
            Vector3 a = transform.rotation * axis * halfSegment;
            return PhysicsShape.Capsule(c - a, c + a, worldRadius);
        }
    }
}
