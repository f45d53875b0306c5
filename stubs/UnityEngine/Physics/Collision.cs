// Stand-in for Unity's Collision and ContactPoint: what the host builds and hands to OnCollisionEnter/Stay/Exit, as the physics engine would.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider otherCollider { get; set; }
    }

    // Describes the other side of the contact: set collider (the one hit), relativeVelocity, impulse and contacts.
    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public Vector3 impulse { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        // The hit body's transform and object, else the collider's, as in Unity.
        public Transform transform { get { return collider != null ? collider.BodyTransform() : null; } }

        public GameObject gameObject { get { Transform t = transform; return t != null ? t.gameObject : null; } }
    }
}
