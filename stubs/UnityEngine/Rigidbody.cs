// Stand-in for UnityEngine's Rigidbody: a plain headless engine, renders nothing.
// Velocity and gravity move it each physics step; it meets other colliders by messages and comes to rest on the ground (no other collision response).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;

        Vector3 m_Velocity, m_AngularVelocity;
        Vector3 m_PendingVelocity, m_PendingAngular;   // changes from forces, applied at the next physics step

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public Vector3 worldCenterOfMass { get { return transform.position; } }

        // A single Force/Acceleration call acts for one fixed physics step, as in Unity.
        Vector3 VelocityChange(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_PendingVelocity += VelocityChange(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        // The torque part turns the body as a solid sphere as large as its colliders would.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_PendingVelocity += VelocityChange(force, mode);
            float r = 0.5f;
            Collider c = GetComponent<Collider>();
            if (c != null) r = Mathf.Max(c.bounds.extents.magnitude, 0.01f);
            Vector3 torque = Vector3.Cross(position - worldCenterOfMass, force);
            m_PendingAngular += VelocityChange(torque, mode) / (0.4f * r * r);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 towards = worldCenterOfMass - explosionPosition;
            float distance = towards.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = worldCenterOfMass - (explosionPosition - Vector3.up * upwardsModifier);
            dir = dir.sqrMagnitude > 1e-10f ? dir.normalized : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        // One physics step: the new pose of a non-kinematic body (the caller writes it, parents first).
        internal bool Integrate(float dt, out Vector3 position, out Quaternion rotation)
        {
            position = transform.position;
            rotation = transform.rotation;
            Vector3 dv = m_PendingVelocity, dw = m_PendingAngular;
            m_PendingVelocity = Vector3.zero;
            m_PendingAngular = Vector3.zero;
            if (isKinematic) return false;
            m_Velocity += dv;
            if (useGravity) m_Velocity += Physics.gravity * dt;
            m_Velocity *= Mathf.Clamp01(1f - drag * dt);
            m_AngularVelocity += dw;
            m_AngularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            position += m_Velocity * dt;
            float w = m_AngularVelocity.magnitude;
            if (w > 1e-6f) rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * rotation;
            return true;
        }
    }
}
