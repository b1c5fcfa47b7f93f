// Stands in for the engine's physics as geometry only: sphere and box colliders, overlap and ray
// queries, trigger enter/exit after each fixed step, the layer collision matrix; Rigidbody, Ray,
// RaycastHit, Bounds and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;
        internal static readonly string[] names = new string[32];

        static LayerMask() { Defaults(); }

        // The engine's built-in layers, and 12, which the scripts hard-code for units.
        internal static void Defaults()
        {
            Array.Clear(names, 0, names.Length);
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; names[12] = "Unit";
        }

        public int value { get { return mask; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int v) { return new LayerMask { mask = v }; }
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds b)
        {
            Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
            return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y && a0.z <= b1.z && b0.z <= a1.z;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        internal Collider hit;
        public Vector3 point;
        public float distance;
        /// <summary>
        /// This is always the hit collider's own transform here. Unity gives the transform of the
        /// collider's attached Rigidbody when it has one.
        /// </summary>
        public Transform transform { get { return hit is null ? null : hit.transform; } }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// isKinematic has no effect in this stub. No body is moved by gravity, velocity or forces,
        /// as Unity's physics would move it.
        /// </summary>
        public bool isKinematic;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Bounds bounds { get { return Box(); } }
        internal abstract Bounds Box();
        internal abstract Vector3 Closest(Vector3 p);           // the collider's point nearest to p (p itself when inside)
        internal abstract float Enter(Vector3 origin, Vector3 dir); // distance at which a ray from outside enters, or -1
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 C { get { return transform.TransformPoint(center); } }
        internal float R { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Bounds Box() { return new Bounds(C, Vector3.one * (2f * R)); }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = C, d = p - c;
            float r = R;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }

        internal override float Enter(Vector3 origin, Vector3 dir)
        {
            Vector3 oc = origin - C;
            float r = R, b = Vector3.Dot(oc, dir), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
            if (c <= 0f || disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 C { get { return transform.TransformPoint(center); } }
        Vector3 E { get { Vector3 e = Transform.Mul(size * 0.5f, transform.lossyScale); return new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z)); } }

        internal override Bounds Box()
        {
            Quaternion q = transform.rotation;
            Vector3 e = E, a = q * new Vector3(e.x, 0f, 0f), b = q * new Vector3(0f, e.y, 0f), c = q * new Vector3(0f, 0f, e.z);
            var ext = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
            return new Bounds(C, ext * 2f);
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Quaternion q = transform.rotation;
            Vector3 e = E, c = C, l = Quaternion.Inverse(q) * (p - c);
            l = new Vector3(Math.Clamp(l.x, -e.x, e.x), Math.Clamp(l.y, -e.y, e.y), Math.Clamp(l.z, -e.z, e.z));
            return c + q * l;
        }

        internal override float Enter(Vector3 origin, Vector3 dir)
        {
            Quaternion iq = Quaternion.Inverse(transform.rotation);
            Vector3 lo = iq * (origin - C), ld = iq * dir, le = E;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, e = { le.x, le.y, le.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > e[i]) return -1f;
                    continue;
                }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0f ? near : -1f;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if ((uint)layer1 > 31 || (uint)layer2 > 31)
            {
                Debug.LogError("Layer numbers must be between 0 and 31");
                return;
            }
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        // Enabled colliders of live objects (active, not prefabs) on a layer in the mask.
        static List<Collider> Live(int mask)
        {
            var r = new List<Collider>();
            foreach (Collider c in Engine.colliders)
                if (c.enabled && (mask & 1 << c._go.layer) != 0 && c._go.Live) r.Add(c);
            return r;
        }

        static bool Near(Collider c, Vector3 p, float r) { return (c.Closest(p) - p).sqrMagnitude <= r * r; }

        // Spheres exactly; two boxes by their bounds.
        static bool Touch(Collider a, Collider b)
        {
            if (a is SphereCollider s) return Near(b, s.C, s.R);
            if (b is SphereCollider t) return Near(a, t.C, t.R);
            return a.bounds.Intersects(b.bounds);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Live(layerMask).FindAll(c => Near(c, position, radius)).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest collider the ray enters; one holding the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            foreach (Collider c in Live(layerMask))
            {
                float t = c.Enter(origin, d);
                if (t >= 0f && t <= maxDistance && (hitInfo.hit is null || t < hitInfo.distance))
                    hitInfo = new RaycastHit { hit = c, point = origin + d * t, distance = t };
            }
            return hitInfo.hit is object;
        }

        // After each fixed step: pairs of a trigger and another collider that start or stop touching.
        // A pair whose collider was disabled, deactivated or destroyed is dropped without an exit.
        internal static void Triggers()
        {
            List<Collider> live = Live(AllLayers);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Neither collider of a pair needs a Rigidbody here. Unity sends trigger
                    // messages only when at least one of the two has a Rigidbody.
                    if ((a.isTrigger || b.isTrigger) && a._go != b._go && !ignored[a._go.layer, b._go.layer] && Touch(a, b)) now.Add((a, b));
                }
            var still = new HashSet<Collider>(live);
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach (var p in before)
                if (!now.Contains(p) && still.Contains(p.Item1) && still.Contains(p.Item2)) Tell(p.Item1, p.Item2, Engine.TriggerExit);
            foreach (var p in now)
                if (!before.Contains(p)) Tell(p.Item1, p.Item2, Engine.TriggerEnter);
        }

        static void Tell(Collider a, Collider b, int message)
        {
            Notify(a, b, message);
            Notify(b, a, message);
        }

        static void Notify(Collider self, Collider other, int message)
        {
            // Only the collider's own GameObject is told here. Unity also sends the message to the
            // GameObject of the Rigidbody the collider is attached to.
            foreach (Component c in self._go.comps.ToArray())
                if (c is MonoBehaviour m && m.awoken && !m.destroyed) Engine.Send(m, message, other);
        }

        internal static void Clear()
        {
            Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
        }
    }
}
