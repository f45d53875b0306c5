// Stand-in for Unity's Rigidbody: keeps its state, turns forces into velocity changes, and each fixed step moves by its velocities (no gravity, no contacts).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        // Mass-normalised kinetic energy below which a body counts as asleep (Unity's default sleepThreshold).
        const float SleepThreshold = 0.005f;

        [NonSerialized] Vector3 linearVelocity;
        [NonSerialized] Vector3 spin;
        [NonSerialized] bool sleeping;

        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints constraints = RigidbodyConstraints.None;
        public RigidbodyInterpolation interpolation = RigidbodyInterpolation.None;
        public float maxAngularVelocity = 7f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = Quaternion.Normalize(value); } }

        public Vector3 velocity { get { return linearVelocity; } set { linearVelocity = value; sleeping = false; } }
        public Vector3 angularVelocity { get { return spin; } set { spin = value; sleeping = false; } }

        public bool IsSleeping() { return sleeping; }
        public void WakeUp() { sleeping = false; }

        // Force: v += F/m*dt; Acceleration: v += F*dt; Impulse: v += F/m; VelocityChange: v += F.
        static Vector3 Change(Vector3 amount, ForceMode mode, float m)
        {
            float inverseMass = m > 0f ? 1f / m : 0f;
            switch (mode)
            {
                case ForceMode.Force: return amount * (inverseMass * Time.fixedDeltaTime);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount * inverseMass;
                default: return amount;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Velocity changes at once, so it reads back changed straight after the call; Unity
            // instead queues forces and applies them at the next physics step.
            velocity = linearVelocity + Change(force, mode, mass);
        }

        // Inertia is taken as the mass about every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity = spin + Change(torque, mode, mass);
        }

        // Pushes away from the explosion (lowered by upwardsModifier), falling off linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = transform.position;
            float distance = Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = center - (explosionPosition - Vector3.up * upwardsModifier);
            direction = direction.sqrMagnitude > 0f ? direction.normalized : Vector3.up;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        internal override void EngineFixedUpdate()
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;

            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) linearVelocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) linearVelocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) linearVelocity.z = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) spin.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) spin.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) spin.z = 0f;
            if (spin.magnitude > maxAngularVelocity) spin = spin.normalized * maxAngularVelocity;

            if (linearVelocity.sqrMagnitude > 0f)
                transform.position += linearVelocity * dt;
            float radians = spin.magnitude * dt;
            if (radians > 0f)
                transform.rotation = Quaternion.Normalize(Quaternion.AngleAxis(radians * Mathf.Rad2Deg, spin.normalized) * transform.rotation);

            // The flag only reports low energy: the body keeps moving while asleep and has no
            // angular drag, unlike Unity, which stops simulating sleeping bodies and by default
            // slows their spin.
            sleeping = 0.5f * (linearVelocity.sqrMagnitude + spin.sqrMagnitude) < SleepThreshold;
        }
    }
}
