// Stand-in for Unity's physics: colliders as world-space boxes (their bounds), Physics.Raycast, trigger enter checks, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Here this is always the collider's own transform; Unity gives the transform of the
        /// attached Rigidbody when there is one, and the collider's only otherwise.
        /// </summary>
        public Transform transform => collider ? collider.transform : null;
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        // The local box this collider fills, before the transform.
        internal abstract Bounds LocalBox { get; }

        // The world axis-aligned box around the local box turned by the transform.
        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBox;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                for (int i = 0; i < 8; i++)
                {
                    var p = transform.TransformPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2f);
    }

    // Taken as its box: radius across, height along its direction (0 x, 1 y, 2 z).
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Bounds LocalBox
        {
            get
            {
                float d = radius * 2f, h = Math.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Live()
        {
            foreach (var go in GameObject.sceneObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.comps)
                        if (c is Collider col && col.enabled && !col.destroyed) yield return col;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity, DefaultRaycastLayers);

        // The nearest collider whose bounds the ray enters within maxDistance (a ray starting inside a collider does not hit it).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Unlike Unity, which tests each collider's real shape, this stub tests only its
                // world bounds box. A ray can therefore hit the empty corner of a sphere's or a
                // capsule's box, and the normal it reports is that box face's axis.
                if (Enter(c.bounds, origin, dir, out float t, out Vector3 n) && t <= best)
                {
                    best = t;
                    hit = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = n };
                }
            }
            return hit.collider != null;
        }

        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float tEnter, out Vector3 normal)
        {
            tEnter = float.NegativeInfinity; normal = Vector3.zero;
            float tExit = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-9f) { if (oo[i] < lo[i] || oo[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tEnter)
                {
                    tEnter = near;
                    normal = new Vector3(i == 0 ? -Math.Sign(dd[i]) : 0, i == 1 ? -Math.Sign(dd[i]) : 0, i == 2 ? -Math.Sign(dd[i]) : 0);
                }
                tExit = Math.Min(tExit, far);
            }
            return tEnter >= 0f && tEnter <= tExit;
        }

        // Each frame: OnTriggerEnter to both objects when a trigger's bounds start to overlap another collider's.
        internal static void CheckTriggers()
        {
            var cols = new List<(Collider c, Bounds b)>();
            foreach (var c in Live()) cols.Add((c, c.bounds));
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, ab) = cols[i]; var (b, bb) = cols[j];
                    // Unity sends trigger messages only when one of the two objects has a
                    // Rigidbody. This stub needs none, and it sends only OnTriggerEnter, never
                    // OnTriggerStay or OnTriggerExit.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && ab.Intersects(bb)) now.Add((a, b));
                }
            foreach (var p in now) if (!overlaps.Contains(p)) { Tell(p.Item1, "OnTriggerEnter", p.Item2); Tell(p.Item2, "OnTriggerEnter", p.Item1); }
            overlaps.Clear();
            overlaps.UnionWith(now);
        }

        static void Tell(Collider to, string message, Collider other)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            foreach (var c in to.gameObject.comps.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.Send(message, other); // disabled scripts hear it too, as in Unity
        }
    }
}
