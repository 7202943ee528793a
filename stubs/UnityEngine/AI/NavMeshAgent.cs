// Stand-in for UnityEngine.AI.NavMeshAgent: walks its transform in a straight line to the destination at `speed`.
namespace UnityEngine.AI
{
    /// <summary>
    /// The agent stands at transform.position minus baseOffset (its point on the mesh); each frame it moves that point
    /// toward the destination by speed * deltaTime and stops once within stoppingDistance (velocity then zero, the
    /// path kept, as Unity keeps it until ResetPath). Moves made to the transform by other code are followed, as
    /// Unity's agent follows its transform. An agent that was off for a frame or more has lost its path.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float baseOffset;
        public bool updateRotation = true;
        public int avoidancePriority = 50;
        public bool isStopped;

        // Runtime state: a copy made by Instantiate starts without a path, as in Unity.
        [System.NonSerialized] Vector3 m_Destination;
        [System.NonSerialized] bool m_HasPath;
        [System.NonSerialized] int m_PathFrame;
        [System.NonSerialized] Vector3 m_Velocity;
        [System.NonSerialized] float m_AppliedOffset;
        [System.NonSerialized] bool m_Placed;
        [System.NonSerialized] int m_LastFrame = -1;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }
        public bool hasPath { get { return m_HasPath; } }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return true; } }

        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(MeshPosition, m_Destination) : 0f; }
        }

        Vector3 MeshPosition
        {
            get { return transform.position - Vector3.up * (m_Placed ? m_AppliedOffset : baseOffset); }
        }

        public bool SetDestination(Vector3 target)
        {
            // Unity refuses a destination while the agent is off.
            if (!isActiveAndEnabled)
                return false;
            m_Destination = target;
            m_HasPath = true;
            m_PathFrame = Time.frameCount;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        internal override void EngineFrame(float dt)
        {
            // A frame without this call means the agent was off: the path it had then is gone, as in Unity.
            if (m_LastFrame >= 0 && m_LastFrame < Time.frameCount - 1)
            {
                if (m_PathFrame <= m_LastFrame)
                    ResetPath();
                m_Placed = false;
            }
            m_LastFrame = Time.frameCount;

            Vector3 pos = MeshPosition;
            m_Velocity = Vector3.zero;
            if (m_HasPath && !isStopped && dt > 0f)
            {
                Vector3 toTarget = m_Destination - pos;
                float distance = toTarget.magnitude;
                if (distance > stoppingDistance)
                {
                    // Heads for the destination itself (landing on it exactly) and halts on the first frame that ends
                    // inside stoppingDistance.
                    bool lands = speed * dt >= distance - 1e-4f;
                    Vector3 move = lands ? toTarget : toTarget / distance * (speed * dt);
                    pos = lands ? m_Destination : pos + move;
                    m_Velocity = move / dt;
                    Vector3 flat = new Vector3(move.x, 0f, move.z);
                    if (updateRotation && flat.sqrMagnitude > 1e-8f)
                        transform.rotation = Quaternion.LookRotation(flat);
                }
            }
            Vector3 placed = pos + Vector3.up * baseOffset, current = transform.position;
            if (placed.x != current.x || placed.y != current.y || placed.z != current.z)
                transform.position = placed;
            m_AppliedOffset = baseOffset;
            m_Placed = true;
        }
    }
}
