// Stand-in for UnityEngine.Physics and GeometryUtility: sphere overlap against collider bounds; boxes tested against the camera's frustum.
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
        const float nearClipPlane = 0.3f; // Unity's default; the stand-in camera keeps no near plane

        /// <summary>The camera's view frustum: left, right, bottom, top, near and far planes, normals pointing inside.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 forward = t.rotation * Vector3.forward, right = t.rotation * Vector3.right, up = t.rotation * Vector3.up;
            float halfHeight = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), halfWidth = halfHeight * camera.aspect;
            return new Plane[]
            {
                new Plane(right + forward * halfWidth, t.position),
                new Plane(-right + forward * halfWidth, t.position),
                new Plane(up + forward * halfHeight, t.position),
                new Plane(-up + forward * halfHeight, t.position),
                new Plane(forward, t.position + forward * nearClipPlane),
                new Plane(-forward, t.position + forward * camera.farClipPlane)
            };
        }

        /// <summary>False when the box lies wholly outside one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 e = bounds.size * 0.5f;
            foreach (Plane p in planes)
            {
                float reach = Mathf.Abs(p.normal.x) * e.x + Mathf.Abs(p.normal.y) * e.y + Mathf.Abs(p.normal.z) * e.z;
                if (Vector3.Dot(p.normal, bounds.center) + p.distance + reach < 0f)
                    return false;
            }
            return true;
        }
    }
}
