// Stand-in for UnityEngine.Physics and GeometryUtility: sphere overlap against collider bounds; frustum tests always pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, DefaultRaycastLayers);
        }

        /// <summary>Live enabled colliders whose bounds reach within radius of position, on a layer in layerMask (triggers included).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in PhysicsWorld.LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds b = c.bounds;
                Vector3 min = b.min, max = b.max;
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((closest - position).sqrMagnitude <= radius * radius)
                    result.Add(c);
            }
            return result.ToArray();
        }
    }

    public static class GeometryUtility
    {
        /// <summary>Six planes; nothing is culled here, so their values do not matter.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return new Plane[6];
        }

        /// <summary>Always true: every box counts as seen by the camera.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            return true;
        }
    }
}
