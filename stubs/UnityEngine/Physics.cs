// Stand-in for the engine (UnityEngine): colliders and physics queries. Every collider is a box (center and
// size in its object's space, taken as the world-aligned box around it); queries go over the enabled
// colliders of active objects whose layer is in the mask. There is no simulation: bodies stay where put.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The world-aligned box around the collider's local box.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 half = size * 0.5f;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 hi = -lo;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    Vector3 p = t.TransformPoint(center + corner);
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    /// <summary>
    /// Every collider is a box here, so a MeshCollider is the same center-and-size box as any other
    /// Collider. In Unity, a mesh collider collides with the shape of its mesh.
    /// </summary>
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        /// <summary>
        /// The velocities are only stored, and nothing moves the body. In Unity, the physics step
        /// applies them to the body each step.
        /// </summary>
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    /// <summary>Layers by name: "Default" is layer 0; any other name gets the next free layer from 8 on
    /// the first time it is asked for.</summary>
    public struct LayerMask
    {
        private static readonly List<string> s_names = new List<string> { "Default" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName)
        {
            int index = s_names.IndexOf(layerName);
            // A name seen for the first time is given a new layer from 8 on. Unity instead returns
            // -1 for any name that is not defined in the project's layer settings.
            if (index >= 0) return index == 0 ? 0 : index + 7;
            if (s_names.Count >= 25) return -1;
            s_names.Add(layerName);
            return s_names.Count - 1 + 7;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
            {
                if (found && hit.distance >= hitInfo.distance) continue;
                hitInfo = hit;
                found = true;
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction).Length > 0;

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);

        /// <summary>Every collider the ray enters within maxDistance (not those it starts inside), unsorted.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (EnterBox(origin, dir, maxDistance, c.bounds, out float distance, out Vector3 normal))
                    hits.Add(new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c });
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 lo = center, hi = center;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y,
                    (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
                Vector3 p = center + orientation * corner;
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            // The query box is the world-aligned box around the rotated box, and it is tested
            // against each collider's world-aligned box. With a rotation, this can report
            // colliders that Unity's oriented overlap test would not.
            var box = new Bounds((lo + hi) * 0.5f, hi - lo);
            var found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
                if (c.bounds.Intersects(box)) found.Add(c);
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
                if (Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius) return true;
            return false;
        }

        /// <summary>Whether a collider lies within radius of the segment start..end (checked at steps of radius/2).</summary>
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            int steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(start, end) / Math.Max(0.01f, radius * 0.5f)));
            for (int i = 0; i <= steps; i++)
                if (CheckSphere(Vector3.Lerp(start, end, (float)i / steps), radius, layerMask, queryTriggerInteraction)) return true;
            return false;
        }

        /// <summary>Queries always read the transforms as they are: nothing to sync.</summary>
        public static void SyncTransforms() { }

        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var result = new List<Collider>();
            foreach (Collider c in EngineLoop.FindObjects<Collider>(false))
            {
                if (!c.enabled || ((layerMask >> c.gameObject.layer) & 1) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                result.Add(c);
            }
            return result;
        }

        /// <summary>Where a ray (unit dir) enters the box within max; false if it misses or starts inside.</summary>
        private static bool EnterBox(Vector3 origin, Vector3 dir, float max, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float tMin = 0f, tMax = max;
            Vector3 lo = box.min, hi = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
                float a = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                float b = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < a || o > b) return false;
                    continue;
                }
                float t1 = (a - o) / d, t2 = (b - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin)
                {
                    tMin = t1;
                    float s = d > 0f ? -1f : 1f;
                    normal = new Vector3(axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f);
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (normal == Vector3.zero) return false;
            distance = tMin;
            return true;
        }
    }
}
