// Stand-in for UnityEngine.Rigidbody: no forces or gravity; a non-kinematic body moves its transform by its velocity each fixed step.
using System;

namespace UnityEngine
{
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
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public RigidbodyConstraints constraints;
        public bool detectCollisions = true;

        // Where the body stood when this fixed step began; PhysicsWorld reads the step's motion from it.
        Vector3 m_StepStart;
        float m_StepTime;

        internal override void EngineFixedStep(float dt)
        {
            m_StepStart = transform.position;
            m_StepTime = dt;
            if (isKinematic)
                return;

            // Drag slows the body the way Unity's linear drag does; the floor is wherever the body already is.
            velocity *= Mathf.Max(0f, 1f - drag * dt);
            angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
            if (velocity != Vector3.zero)
                transform.position += velocity * dt;
        }

        /// <summary>The body's movement over the current fixed step (velocity, MovePosition and any other move).</summary>
        internal Vector3 StepVelocity
        {
            get { return m_StepTime > 0f ? (transform.position - m_StepStart) / m_StepTime : velocity; }
        }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        public void WakeUp() { }
    }
}
