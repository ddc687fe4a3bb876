// Stands in for the Unity engine's physics, plainly: every collider is a box that moves, turns and
// scales with its object; trigger events each fixed step; raycasts against those boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        /// <summary>The world box: its centre, its three unit axes and its half sizes along them.</summary>
        internal void Box(out Vector3 c, out Vector3[] axes, out Vector3 half)
        {
            var t = transform;
            c = t.TransformPoint(LocalCenter);
            var r = t.rotation;
            axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            var s = t.lossyScale;
            var size = LocalSize;
            half = new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)) * 0.5f;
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
        /// A sphere is treated as its bounding cube, so rays and triggers also meet its corners,
        /// which Unity's sphere would miss.
        /// </summary>
        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        /// <summary>The axis of its height: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize
        {
            get
            {
                // A capsule is treated as its bounding box, with its height along the chosen axis
                // and never shorter than its diameter; its rounded ends are not modelled.
                var s = Vector3.one * radius * 2;
                s[direction] = Math.Max(height, radius * 2);
                return s;
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() { touching.Clear(); }

        static IEnumerable<Collider> Colliders()
        {
            return Engine.live.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToArray();
        }

        static bool Overlap(Collider a, Collider b)
        {
            a.Box(out var ca, out var ax, out var ha);
            b.Box(out var cb, out var bx, out var hb);
            var d = cb - ca;
            var tests = new List<Vector3>(ax.Concat(bx));
            foreach (var u in ax)
                foreach (var v in bx)
                {
                    var c = Vector3.Cross(u, v);
                    if (c.sqrMagnitude > 1e-8f) tests.Add(c.normalized);
                }
            foreach (var axis in tests)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += ha[i] * Math.Abs(Vector3.Dot(ax[i], axis));
                    rb += hb[i] * Math.Abs(Vector3.Dot(bx[i], axis));
                }
                if (Math.Abs(Vector3.Dot(d, axis)) > ra + rb) return false;
            }
            return true;
        }

        static void Send(Collider to, string message, Collider other)
        {
            if (!to || !to.gameObject.isLive) return;
            foreach (var mb in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Engine.Call(mb, message, other);
        }

        /// <summary>One fixed step of trigger events: enter for new overlaps, stay for kept ones, exit
        /// for parted ones and where one side was turned off or destroyed.</summary>
        internal static void Step()
        {
            var all = Colliders().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Any pair that has a trigger counts, with no Rigidbody needed as Unity
                    // requires; two solid colliders get no collision messages and are never pushed
                    // apart.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform)) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            foreach (var p in touching.ToArray())
            {
                if (now.Contains(p) || now.Contains((p.Item2, p.Item1))) continue;
                touching.Remove(p);
                Send(p.Item1, "OnTriggerExit", p.Item2);
                Send(p.Item2, "OnTriggerExit", p.Item1);
            }
            foreach (var p in now)
            {
                var key = touching.Contains((p.Item2, p.Item1)) ? (p.Item2, p.Item1) : p;
                var message = touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter";
                touching.Add(key);
                if (!p.Item1 || !p.Item2) continue;
                Send(p.Item1, message, p.Item2);
                Send(p.Item2, message, p.Item1);
            }
        }

        static bool Cast(Collider c, Ray ray, float max, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            c.Box(out var center, out var axes, out var half);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int enter = 0;
            var o = ray.origin - center;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(axes[i], o), f = Vector3.Dot(axes[i], ray.direction);
                if (Math.Abs(f) < 1e-9f)
                {
                    if (Math.Abs(e) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - e) / f, t2 = (half[i] - e) / f;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; enter = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || tmin > max) return false;
            var n = axes[enter] * -Math.Sign(Vector3.Dot(axes[enter], ray.direction));
            hit = new RaycastHit { point = ray.GetPoint(tmin), normal = n, distance = tmin, collider = c };
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders())
                if ((layerMask & 1 << c.gameObject.layer) != 0 && Cast(c, ray, maxDistance, out var h)) hits.Add(h);
            // Hits are sorted nearest first, an order that Unity's RaycastAll does not promise.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }
    }
}
