// Stand-in for Unity 4's physics (UnityEngine.Physics, Rigidbody, Collider, BoxCollider, SphereCollider,
// Collision, Bounds, ForceMode): a small, real simulation for a 2D platformer. Each fixed
// step adds gravity and forces to the non-kinematic Rigidbodies; a solid body is first pushed out of the
// solid colliders it sinks into along the shallowest axis, then moved along y and along x in turn, each
// move stopping at the surface it runs into (the velocity into a surface is dropped, so flush platforms
// make a smooth floor). Then it finds the collider pairs that begin, go on or stop touching (a 0.02 skin
// keeps resting contact in contact) and sends OnCollisionEnter/Stay/Exit(Collision) or
// OnTriggerEnter/Stay/Exit(Collider) to the scripts of both objects. Colliders are axis-aligned boxes
// around their rotated shape; spheres are tested as their bounding squares. A pair needs a Rigidbody on
// at least one side (on its own object or a parent); messages go to the colliders' own objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        Acceleration = 5,
    }

    public static class Physics
    {
        private const float Skin = 0.02f;
        private const float Epsilon = 1e-5f;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        private struct Pair
        {
            public Collider A, B;
        }

        private static Dictionary<long, Pair> _touching = new Dictionary<long, Pair>();

        internal static void Reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            _touching.Clear();
        }

        private static bool Takes(Collider c) { return !c._destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        private static bool Moves(Rigidbody rb) { return !rb._destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy; }

        internal static void Step(float dt)
        {
            var solids = new List<Collider>();
            foreach (var c in EngineHost.Colliders)
                if (Takes(c) && !c.isTrigger)
                {
                    c.Refresh();
                    solids.Add(c);
                }
            foreach (var rb in EngineHost.Bodies)
            {
                if (Moves(rb)) Move(rb, dt, solids);
                rb._deltaV = Vector3.zero;
            }
            FindContacts();
        }

        /// <summary>
        /// Integrates the body, first taking it out of what it already sinks into (shallowest axis), then
        /// moving it along y and along x in turn, each move stopped at the first solid surface in its way.
        /// </summary>
        private static void Move(Rigidbody rb, float dt, List<Collider> solids)
        {
            rb.Accelerate(dt);
            var own = solids.FindAll(c => ReferenceEquals(c.gameObject, rb.gameObject));
            if (own.Count == 0)
            {
                rb.transform.position += rb.velocity * dt;
                return;
            }
            foreach (var c in own)
                foreach (var o in solids)
                {
                    if (ReferenceEquals(o._body, rb)) continue;
                    var d = c._center - o._center;
                    float px = c._half.x + o._half.x - Math.Abs(d.x), py = c._half.y + o._half.y - Math.Abs(d.y);
                    if (px <= Epsilon || py <= Epsilon || c._half.z + o._half.z - Math.Abs(d.z) <= 0f) continue;
                    var axis = px < py ? 0 : 1;
                    Shift(rb, axis, (d[axis] >= 0f ? 1f : -1f) * (axis == 0 ? px : py), own);
                }
            var v = rb.velocity;
            Sweep(rb, 1, v.y * dt, own, solids);
            Sweep(rb, 0, v.x * dt, own, solids);
            rb.transform.position += new Vector3(0f, 0f, v.z * dt);
            foreach (var c in solids)
                if (ReferenceEquals(c._body, rb)) c.Refresh();
        }

        /// <summary>Moves the body along one axis and takes away the velocity that points against the move.</summary>
        private static void Shift(Rigidbody rb, int axis, float amount, List<Collider> own)
        {
            var move = Vector3.zero;
            move[axis] = amount;
            rb.transform.position += move;
            var v = rb.velocity;
            if (v[axis] * amount < 0f)
            {
                v[axis] = 0f;
                rb.velocity = v;
            }
            foreach (var c in own) c.Refresh();
        }

        /// <summary>Moves along one axis by step; a solid collider entered by that move sends the body back to its surface.</summary>
        private static void Sweep(Rigidbody rb, int axis, float step, List<Collider> own, List<Collider> solids)
        {
            if (step == 0f) return;
            Shift(rb, axis, step, own);
            var back = 0f;
            foreach (var c in own)
                foreach (var o in solids)
                {
                    if (ReferenceEquals(o._body, rb)) continue;
                    var d = c._center - o._center;
                    if (c._half.x + o._half.x - Math.Abs(d.x) <= Epsilon || c._half.y + o._half.y - Math.Abs(d.y) <= Epsilon
                        || c._half.z + o._half.z - Math.Abs(d.z) <= 0f) continue;
                    var need = step > 0f ? c._center[axis] + c._half[axis] - (o._center[axis] - o._half[axis])
                                         : o._center[axis] + o._half[axis] - (c._center[axis] - c._half[axis]);
                    if (need > 0f && need <= Math.Abs(step) + 1e-4f) back = Math.Max(back, need);
                }
            if (back > 0f) Shift(rb, axis, step > 0f ? -back : back, own);
        }

        private static bool Touch(Collider a, Collider b)
        {
            var d = a._center - b._center;
            return Math.Abs(d.x) < a._half.x + b._half.x + Skin && Math.Abs(d.y) < a._half.y + b._half.y + Skin
                && Math.Abs(d.z) < a._half.z + b._half.z + Skin;
        }

        /// <summary>Sends the exit, enter and stay messages of the pairs that stopped, began or go on touching.</summary>
        private static void FindContacts()
        {
            var live = new List<Collider>();
            foreach (var c in EngineHost.Colliders)
                if (Takes(c))
                {
                    c.Refresh();
                    live.Add(c);
                }
            var now = new Dictionary<long, Pair>();
            for (var i = 0; i < live.Count; i++)
                for (var j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((a._body == null && b._body == null) || (a._body != null && ReferenceEquals(a._body, b._body)) || !Touch(a, b)) continue;
                    var key = a._id < b._id ? ((long)a._id << 32) | (uint)b._id : ((long)b._id << 32) | (uint)a._id;
                    now[key] = new Pair { A = a, B = b };
                }
            var before = _touching;
            _touching = now;
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && Takes(kv.Value.A) && Takes(kv.Value.B)) Send(kv.Value, true, false);
            foreach (var kv in now)
                Send(kv.Value, before.ContainsKey(kv.Key), true);
        }

        private static void Send(Pair p, bool known, bool touching)
        {
            Collider a = p.A, b = p.B;
            if (a.isTrigger || b.isTrigger)
            {
                Func<EngineHost.ScriptInfo, EngineHost.Hook> pick = !touching ? i => i.OnTriggerExit : known ? i => i.OnTriggerStay : i => i.OnTriggerEnter;
                EngineHost.Message(a.gameObject, pick, b);
                EngineHost.Message(b.gameObject, pick, a);
            }
            else
            {
                Func<EngineHost.ScriptInfo, EngineHost.Hook> pick = !touching ? i => i.OnCollisionExit : known ? i => i.OnCollisionStay : i => i.OnCollisionEnter;
                EngineHost.Message(a.gameObject, pick, new Collision(b));
                EngineHost.Message(b.gameObject, pick, new Collision(a));
            }
        }
    }

    public sealed class Rigidbody : Component
    {
        [NonSerialized] internal Vector3 _deltaV;

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>A kinematic body is moved only by the scripts; it still makes contacts.</summary>
        public bool isKinematic { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>Applied at the next fixed step: Force as f*dt/mass, Impulse as f/mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _deltaV += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: _deltaV += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: _deltaV += force / mass; break;
                default: _deltaV += force; break;
            }
        }

        /// <summary>Adds the step's forces and gravity to the velocity; Physics moves the body.</summary>
        internal void Accelerate(float dt)
        {
            var v = velocity + _deltaV;
            if (useGravity) v += Physics.gravity * dt;
            if (drag > 0f) v *= Math.Max(0f, 1f - drag * dt);
            velocity = v;
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }
    }

    public abstract class Collider : Component
    {
        [NonSerialized] internal Vector3 _center, _half;
        [NonSerialized] internal Rigidbody _body;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent holding one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t._parent)
                {
                    var rb = t._go.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world axis-aligned box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Refresh();
                return new Bounds(_center, _half * 2f);
            }
        }

        internal void Refresh()
        {
            _body = attachedRigidbody;
            WorldBox(transform, out _center, out _half);
        }

        internal abstract void WorldBox(Transform t, out Vector3 center, out Vector3 half);
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        /// <summary>The box scaled, turned by the object's rotation, and the axis-aligned box around that.</summary>
        internal override void WorldBox(Transform t, out Vector3 c, out Vector3 half)
        {
            c = t.TransformPoint(center);
            var h = Vector3.Scale(size, t.lossyScale) * 0.5f;
            var r = t.rotation;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            float hx = Math.Abs(h.x), hy = Math.Abs(h.y), hz = Math.Abs(h.z);
            half = new Vector3(
                Math.Abs(ax.x) * hx + Math.Abs(ay.x) * hy + Math.Abs(az.x) * hz,
                Math.Abs(ax.y) * hx + Math.Abs(ay.y) * hy + Math.Abs(az.y) * hz,
                Math.Abs(ax.z) * hx + Math.Abs(ay.z) * hy + Math.Abs(az.z) * hz);
        }
    }

    /// <summary>Tested as the square around it; the radius grows with the largest scale.</summary>
    public sealed class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        internal override void WorldBox(Transform t, out Vector3 c, out Vector3 half)
        {
            c = t.TransformPoint(center);
            var s = t.lossyScale;
            var r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            half = new Vector3(r, r, r);
        }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other object, seen from the receiver.</summary>
    public sealed class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }
}
