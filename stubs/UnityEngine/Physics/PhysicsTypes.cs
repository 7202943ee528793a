// Stand-in for UnityEngine.Ray, RaycastHit, Plane and Collision: plain value holders.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        /// <summary>
        /// A plain field, so assigning it directly skips the normalizing that Unity's Ray.direction
        /// setter applies.
        /// </summary>
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct Plane
    {
        internal Vector3 normal;
        internal float distance;

        internal Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }
    }

    /// <summary>What OnCollisionEnter receives: the other collider and the two bodies' relative velocity.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }

        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; }
        }
    }
}
