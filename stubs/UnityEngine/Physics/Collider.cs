// Stand-in for UnityEngine.Collider: an axis-aligned box at the transform's position (scale ignored) used for overlaps and ray tests.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>Offset from the transform (turned by its rotation) and full size of the box.</summary>
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Bounds bounds
        {
            // Only the center offset turns with the rotation; the size ignores rotation and scale,
            // whereas Unity's bounds enclose the rotated, scaled shape.
            get { return new Bounds(transform.position + transform.rotation * LocalCenter, LocalSize); }
        }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>Slab test of the ray against the bounds; a ray starting inside hits at its origin.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max, o = ray.origin, d = ray.direction;
            float tNear = 0f, tFar = maxDistance;
            Vector3 normal = -d;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float sign = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; sign = 1f; }
                if (t1 > tNear)
                {
                    tNear = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            hitInfo.point = ray.GetPoint(tNear);
            hitInfo.normal = normal;
            hitInfo.distance = tNear;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        /// <summary>
        /// A sphere is treated as a cube of side 2 × radius (radius 0.5 gives a 1 × 1 × 1 box), so
        /// corner overlaps and ray hits count, unlike Unity.
        /// </summary>
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>Axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction = 1;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize
        {
            get
            {
                float w = radius * 2f, h = Mathf.Max(height, w);
                return new Vector3(direction == 0 ? h : w, direction == 1 ? h : w, direction == 2 ? h : w);
            }
        }
    }
}
