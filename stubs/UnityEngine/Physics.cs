// Stand-in for Unity's physics queries: Physics.Raycast against the enabled BoxColliders of active objects,
// taken as world axis-aligned boxes; LayerMask over the project's layer table.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The world axis-aligned box of the collider.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class PhysicMaterial : Object
    {
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            bool found = false;
            // Only BoxColliders are tested, as unrotated world boxes; Unity also hits other
            // collider types and follows their rotation.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || ((1 << box.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                if (Intersect(origin, dir, box.bounds, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance };
                }
            }
            return found;
        }

        /// <summary>Slab test of a ray against a box; a ray starting inside hits at distance 0.</summary>
        private static bool Intersect(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            // With tMin starting at 0, a ray from inside a box counts as a hit; Unity does not
            // report colliders the ray starts inside.
            float tMin = 0f, tMax = float.PositiveInfinity;
            normal = Vector3.zero;
            Vector3 lo = box.min, hi = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(dir[axis]) < 1e-8f)
                {
                    if (origin[axis] < lo[axis] || origin[axis] > hi[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - origin[axis]) / dir[axis];
                float t2 = (hi[axis] - origin[axis]) / dir[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = Vector3.zero;
                    normal[axis] = sign;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    distance = 0f;
                    return false;
                }
            }
            distance = tMin;
            return true;
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "P_Ground", 8 }, { "P_SandTerrain", 9 }, { "P_GroundTerrain", 10 },
        };

        public static int NameToLayer(string layerName)
        {
            return layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }
}
