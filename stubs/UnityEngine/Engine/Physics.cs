// Stand-in for UnityEngine's physics: colliders keep their shapes and bounds; rays, sphere casts and overlaps test those bounds; triggers report overlaps; a rigidbody moves by its velocity under gravity, stops on colliders below it and is carried by one it stands on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        // World-space box around the shape (the local box of the shape, moved, turned and scaled by the transform).
        public Bounds bounds
        {
            get
            {
                Vector3 c, s;
                LocalBox(out c, out s);
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? 0.5f : -0.5f) * s.x,
                                                 c.y + ((i & 2) != 0 ? 0.5f : -0.5f) * s.y,
                                                 c.z + ((i & 4) != 0 ? 0.5f : -0.5f) * s.z);
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }
    }

    // The shape is serialized, so that a copy of a prefab keeps it.
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        internal Vector3 center = Vector3.zero;
        internal float radius = 0.5f;

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); }
    }

    // The shape is serialized, so that a copy of a prefab keeps it.
    public class CapsuleCollider : Collider
    {
        [SerializeField] internal Vector3 center = Vector3.zero;
        [SerializeField] internal float radius = 0.5f;
        [SerializeField] internal float height = 2f;

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius); }
    }

    // Without mesh data the collider takes the unit box of its object.
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        internal float mass = 1f;
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        public Rigidbody() { all.Add(this); }

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        // A continuous force over one physics step (the stand-in runs one a frame) changes the velocity by force / mass * step.
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity = velocity + force * (Time.deltaTime / mass);
        }

        // One physics step: gravity, then the move by the velocity. A fall stops where the lowest of the
        // body's own solid colliders meets the top of a solid collider under it (one that was below
        // it before the step); nothing stops a sideways move.
        // A body standing on a collider that moved since the last step moves with it first, as friction carries
        // it (a jump of more than 5 m in a step is a teleport, which carries nothing).
        internal void Step(float step, Collider[] solids, Dictionary<Collider, Vector3> moved)
        {
            Collider[] own = GetComponentsInChildren<Collider>().Where(c => c.enabled && !c.isTrigger).ToArray();
            Bounds[] shapes = own.Length > 0 ? own.Select(c => c.bounds).ToArray() : new[] { new Bounds(position, Vector3.zero) };
            float bottom = shapes.Min(b => b.min.y);
            foreach (var floor in moved)
            {
                Bounds b = floor.Key.bounds;
                b.center = b.center - floor.Value;
                if (own.Contains(floor.Key) || Math.Abs(b.max.y - bottom) > 1e-2f) continue;
                if (shapes.Max(s => s.max.x) < b.min.x || shapes.Min(s => s.min.x) > b.max.x || shapes.Max(s => s.max.z) < b.min.z || shapes.Min(s => s.min.z) > b.max.z) continue;
                position = position + floor.Value;
                shapes = shapes.Select(s => new Bounds(s.center + floor.Value, s.size)).ToArray();
                bottom += floor.Value.y;
                break;
            }
            velocity = velocity + Physics.gravity * step;
            Vector3 move = velocity * step;
            float minX = shapes.Min(b => b.min.x) + move.x, maxX = shapes.Max(b => b.max.x) + move.x;
            float minZ = shapes.Min(b => b.min.z) + move.z, maxZ = shapes.Max(b => b.max.z) + move.z;
            if (move.y < 0f)
                foreach (Collider c in solids)
                {
                    Bounds b = c.bounds;
                    if (own.Contains(c) || b.max.y > bottom + 1e-3f || b.max.y < bottom + move.y) continue;
                    if (maxX < b.min.x || minX > b.max.x || maxZ < b.min.z || minZ > b.max.z) continue;
                    move.y = b.max.y - bottom;
                    velocity = new Vector3(velocity.x, 0f, velocity.z);
                }
            position = position + move;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        static readonly Dictionary<Collider, Vector3> lastCenters = new Dictionary<Collider, Vector3>();

        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore));
        }

        // Slab test of a ray against a collider's world box grown by radius; the distance to where it enters.
        // A ray that starts inside the box misses it, as the engine's does; one that starts on its face
        // (a body resting on the ground, whose skin the engine keeps just above it) hits it there.
        static bool Hit(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance)
        {
            Bounds b = c.bounds;
            b.Expand(radius * 2f);
            float near = 0f, far = maxDistance;
            distance = 0f;
            Vector3 lo = b.min, hi = b.max;
            if (origin.x > lo.x && origin.x < hi.x && origin.y > lo.y && origin.y < hi.y && origin.z > lo.z && origin.z < hi.z) return false;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }

        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, triggers))
            {
                float d;
                if (Hit(c, origin, dir, radius, maxDistance, out d)) hits.Add(new RaycastHit { collider = c, distance = d, point = origin + dir * d });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders(layerMask, queryTriggerInteraction).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        // Run by the player loop after FixedUpdate: the rigidbodies' moves, then OnTriggerEnter and OnTriggerExit when a trigger starts or stops overlapping another collider.
        internal static void Step()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            Rigidbody.all.RemoveAll(r => r.destroyed);
            Collider[] solids = all.Where(c => !c.isTrigger).ToArray();
            var moved = new Dictionary<Collider, Vector3>();
            foreach (Collider c in solids)
            {
                Vector3 was, at = c.bounds.center;
                if (lastCenters.TryGetValue(c, out was) && was != at && (at - was).magnitude <= 5f) moved[c] = at - was;
            }
            foreach (Rigidbody body in Rigidbody.all.ToArray())
                if (!body.isKinematic && body.gameObject.activeInHierarchy) body.Step(Time.deltaTime, solids, moved);
            lastCenters.Clear();
            foreach (Collider c in solids) lastCenters[c] = c.bounds.center;
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && all[i].bounds.Intersects(all[j].bounds))
                        now.Add(new KeyValuePair<Collider, Collider>(all[i], all[j]));
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Tell(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Tell(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Tell(KeyValuePair<Collider, Collider> pair, string message)
        {
            if (pair.Key) foreach (MonoBehaviour b in pair.Key.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled && pair.Value) PlayerLoop.Send(b, message, pair.Value);
            if (pair.Value) foreach (MonoBehaviour b in pair.Value.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled && pair.Key) PlayerLoop.Send(b, message, pair.Key);
        }
    }
}
