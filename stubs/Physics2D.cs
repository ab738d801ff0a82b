// Stand-in for Unity's 2D physics: colliders, rigidbodies, CircleCast, contact and trigger messages (engine not available here)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Static is absent here, unlike Unity's RigidbodyType2D, which has Dynamic, Kinematic and
    /// Static.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic }
    /// <summary>
    /// Discrete is absent, so the property's default value 0 has no name here, while Unity names 0
    /// Discrete.
    /// </summary>
    public enum CollisionDetectionMode2D { Continuous = 1 }

    #region 碰撞体、刚体
    /// <summary>
    /// Any collider that is not a circle counts as its axis-aligned box (size of a BoxCollider2D, else 1x1)
    /// </summary>
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> _all = new List<Collider2D>();
        private static int _idCounter;
        internal readonly int _id = ++_idCounter;
        internal int _index = -1;

        public bool isTrigger { get; set; }
        /// <summary>
        /// offset has no setter and stays zero here, whereas Unity's Collider2D.offset can be set.
        /// </summary>
        public Vector2 offset { get; }
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();

        public Collider2D() { _all.Add(this); }

        internal Physics2D.Shape Deal2Shape()
        {
            Vector3 p = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
            Vector3 s = transform.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0);
            Physics2D.Shape shape = new Physics2D.Shape { c = p };
            if (this is CircleCollider2D circle)
            {
                shape.r = circle.radius * Math.Max(s.x, s.y);
            }
            else
            {
                Vector2 size = this is BoxCollider2D box ? box.size : Vector2.one;
                shape.h = new Vector2(size.x * s.x / 2, size.y * s.y / 2);
            }
            return shape;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    /// <summary>
    /// Only a Dynamic body with a solid CircleCollider2D is moved (along velocity, no gravity)
    /// </summary>
    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> _all = new List<Rigidbody2D>();

        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public float gravityScale { get; set; } = 1;
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        /// <summary>
        /// simulated is read-only and always true here; in Unity it can be set to take a body out
        /// of the simulation.
        /// </summary>
        public bool simulated { get; } = true;

        public Rigidbody2D() { _all.Add(this); }
    }

    /// <summary>
    /// Describes the OTHER object of the contact
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }
    #endregion

    public static class Physics2D
    {
        #region 内部数据
        /// <summary>
        /// World shape: centre, half size (box) and radius (circle)
        /// </summary>
        internal struct Shape
        {
            public Vector2 c;
            public Vector2 h;
            public float r;
        }

        private class Pair
        {
            public Collider2D a;
            public Collider2D b;
        }

        private const float Skin = 0.001f;
        private const float ContactSkin = 0.01f;
        private static readonly bool[,] _ignored = new bool[32, 32];
        private static readonly List<Collider2D> _live = new List<Collider2D>();
        private static Shape[] _shapes = new Shape[64];
        private static readonly Dictionary<long, Pair> _contacts = new Dictionary<long, Pair>();
        private static Dictionary<long, Pair> _triggers = new Dictionary<long, Pair>();
        #endregion

        #region 公开接口
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignored[layer1, layer2] = _ignored[layer2, layer1] = ignore;
        }

        /// <summary>
        /// First hit along the path (triggers included); a shape the cast starts inside is ignored
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -5)
        {
            // Unity by default (Physics2D.queriesStartInColliders) reports a collider the cast
            // starts inside, at distance zero, while this cast skips it.
            Deal2Live();
            Vector2 d = direction.normalized, n = Vector2.zero;
            float best = distance;
            RaycastHit2D hit = new RaycastHit2D();
            for (int i = 0; i < _live.Count; i++)
            {
                if ((layerMask & (1 << _live[i].gameObject.layer)) != 0 && Cast(origin, radius, d, _shapes[i], ref best, ref n))
                {
                    Vector2 centroid = origin + d * best;
                    hit = new RaycastHit2D { collider = _live[i], normal = n, point = centroid - n * radius };
                }
            }
            return hit;
        }
        #endregion

        #region 模拟
        /// <summary>
        /// One fixed step: move and bounce the dynamic bodies, then send contact and trigger messages
        /// </summary>
        internal static void Simulate(float dt)
        {
            Deal2Live();
            List<(string, Pair)> events = new List<(string, Pair)>();
            HashSet<long> crossed = new HashSet<long>();
            Rigidbody2D._all.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in Rigidbody2D._all)
            {
                CircleCollider2D circle = body.GetComponent<CircleCollider2D>();
                if (body.bodyType == RigidbodyType2D.Dynamic && body.simulated && circle != null && circle._index >= 0 && !circle.isTrigger)
                {
                    Deal2MoveBody(body, circle, dt, events, crossed);
                }
            }

            foreach (KeyValuePair<long, Pair> kv in new List<KeyValuePair<long, Pair>>(_contacts))
            {
                Pair p = kv.Value;
                bool live = p.a._index >= 0 && p.b._index >= 0;
                if (!live || Gap(_shapes[p.a._index], _shapes[p.b._index]) > ContactSkin)
                {
                    _contacts.Remove(kv.Key);
                    if (live) events.Add(("OnCollisionExit2D", p));
                }
            }

            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            for (int i = 0; i < _live.Count; i++)
            {
                for (int j = 0; j < _live.Count && _live[i].isTrigger; j++)
                {
                    Collider2D a = _live[i], b = _live[j];
                    long key = Key(a, b);
                    // Trigger overlaps are found between any two colliders on different objects,
                    // with no Rigidbody2D needed; Unity sends trigger messages only when at least
                    // one of the pair has a Rigidbody2D.
                    if ((!b.isTrigger || j > i) && Deal2CanMeet(a, b) && (Gap(_shapes[i], _shapes[j]) < -0.0001f || crossed.Contains(key)))
                    {
                        now[key] = _triggers.ContainsKey(key) ? _triggers[key] : new Pair { a = a, b = b };
                        if (!_triggers.ContainsKey(key)) events.Add(("OnTriggerEnter2D", now[key]));
                    }
                }
            }
            foreach (KeyValuePair<long, Pair> kv in _triggers)
            {
                if (!now.ContainsKey(kv.Key) && kv.Value.a._index >= 0 && kv.Value.b._index >= 0) events.Add(("OnTriggerExit2D", kv.Value));
            }
            _triggers = now;

            // Only Enter and Exit messages are produced; Unity also sends OnCollisionStay2D and
            // OnTriggerStay2D on each step while a contact lasts.
            foreach ((string message, Pair p) in events)
            {
                Deal2Send(message, p.a, p.b);
                Deal2Send(message, p.b, p.a);
            }
        }

        /// <summary>
        /// Sweeps one body along its velocity, at most 4 bounces a step
        /// </summary>
        private static void Deal2MoveBody(Rigidbody2D body, CircleCollider2D circle, float dt, List<(string, Pair)> events, HashSet<long> crossed)
        {
            Shape me = _shapes[circle._index];
            Vector2 c = me.c, v = body.velocity;
            float left = v.magnitude * dt;
            for (int k = 0; k < 4 && left > 1e-6f; k++)
            {
                Vector2 d = v.normalized, n = Vector2.zero;
                float best = left;
                Collider2D hit = null;
                foreach (Collider2D other in _live)
                {
                    if (!other.isTrigger && Deal2CanMeet(circle, other) && Cast(c, me.r, d, _shapes[other._index], ref best, ref n)) hit = other;
                }
                foreach (Collider2D other in _live)
                {
                    float reach = best;
                    Vector2 unused = n;
                    if (other.isTrigger && Deal2CanMeet(circle, other) && Cast(c, me.r, d, _shapes[other._index], ref reach, ref unused)) crossed.Add(Key(circle, other));
                }
                if (hit == null)
                {
                    c += d * left;
                    break;
                }
                c += d * best + n * Skin;
                left -= best;
                // Velocity is mirrored in full on every hit, whereas in Unity the bounce depends
                // on the physics material's bounciness, which defaults to zero.
                v = Vector2.Reflect(v, n);
                if (!_contacts.TryGetValue(Key(circle, hit), out Pair p))
                {
                    p = _contacts[Key(circle, hit)] = new Pair { a = circle, b = hit };
                    events.Add(("OnCollisionEnter2D", p));
                }
            }

            Vector2 delta = c - me.c;
            if (delta != Vector2.zero)
            {
                body.transform.position += (Vector3)delta;
                foreach (Collider2D other in _live)
                {
                    if (ReferenceEquals(other.gameObject, circle.gameObject)) _shapes[other._index].c += delta;
                }
            }
            body.velocity = v;
        }

        /// <summary>
        /// Collision messages carry a Collision2D of the other side, trigger messages the other Collider2D
        /// </summary>
        private static void Deal2Send(string message, Collider2D self, Collider2D other)
        {
            if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            if (message.StartsWith("OnCollision"))
            {
                arg = new Collision2D { collider = other };
            }
            // SendMessage skips disabled behaviours, so they get no contact or trigger messages
            // here, while Unity delivers these messages to disabled MonoBehaviours too.
            self.gameObject.SendMessage(message, arg);
        }
        #endregion

        #region 几何
        /// <summary>
        /// Colliders taking part (alive, enabled, active, body simulated) and their world shapes
        /// </summary>
        private static void Deal2Live()
        {
            Collider2D._all.RemoveAll(c => (c._index = -1) < 0 && c == null);
            _live.Clear();
            foreach (Collider2D c in Collider2D._all)
            {
                Rigidbody2D body = c.attachedRigidbody;
                if (c.enabled && c.gameObject.activeInHierarchy && (body == null || body.simulated))
                {
                    c._index = _live.Count;
                    _live.Add(c);
                }
            }
            if (_shapes.Length < _live.Count) _shapes = new Shape[_live.Count * 2];
            for (int i = 0; i < _live.Count; i++) _shapes[i] = _live[i].Deal2Shape();
        }

        private static bool Deal2CanMeet(Collider2D a, Collider2D b)
        {
            return !ReferenceEquals(a.gameObject, b.gameObject) && !_ignored[a.gameObject.layer, b.gameObject.layer];
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            return ((long)Math.Min(a._id, b._id) << 32) | (uint)Math.Max(a._id, b._id);
        }

        /// <summary>
        /// Signed distance between two shapes (negative: overlap)
        /// </summary>
        private static float Gap(Shape a, Shape b) => Gap(b.c - a.c, a.h + b.h, a.r + b.r);

        private static float Gap(Vector2 m, Vector2 h, float r)
        {
            float qx = Math.Abs(m.x) - h.x, qy = Math.Abs(m.y) - h.y;
            return new Vector2(Math.Max(qx, 0), Math.Max(qy, 0)).magnitude + Math.Min(Math.Max(qx, qy), 0) - r;
        }

        /// <summary>
        /// Circle of radius r from o along unit d against shape s (a box rounded by r + s.r: two slabs and four corner discs)
        /// </summary>
        private static bool Cast(Vector2 o, float r, Vector2 d, Shape s, ref float best, ref Vector2 n)
        {
            Vector2 m = o - s.c;
            float big = r + s.r, half = best / 2;
            if (Math.Abs(m.x + d.x * half) > s.h.x + big + Math.Abs(d.x * half) || Math.Abs(m.y + d.y * half) > s.h.y + big + Math.Abs(d.y * half) || Gap(m, s.h, big) < -Skin) return false;
            bool hit = Slab(m, d, new Vector2(s.h.x + big, s.h.y), ref best, ref n);
            hit |= Slab(m, d, new Vector2(s.h.x, s.h.y + big), ref best, ref n);
            for (int i = 0; i < 4; i++)
            {
                hit |= Disc(m - new Vector2(i % 2 == 0 ? s.h.x : -s.h.x, i < 2 ? s.h.y : -s.h.y), d, big, ref best, ref n);
            }
            return hit;
        }

        private static bool Slab(Vector2 m, Vector2 d, Vector2 h, ref float best, ref Vector2 n)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 nn = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? m.x : m.y, di = axis == 0 ? d.x : d.y, hi = axis == 0 ? h.x : h.y;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(o) > hi) return false;
                    continue;
                }
                float t1 = (-hi - o) / di, t2 = (hi - o) / di, sign = di > 0 ? -1 : 1;
                if (Math.Min(t1, t2) > tMin)
                {
                    tMin = Math.Min(t1, t2);
                    nn = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
                }
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMin > tMax || tMin < -Skin || tMin >= best) return false;
            best = Math.Max(tMin, 0);
            n = nn;
            return true;
        }

        private static bool Disc(Vector2 m, Vector2 d, float r, ref float best, ref Vector2 n)
        {
            float b = Vector2.Dot(m, d), disc = b * b - Vector2.Dot(m, m) + r * r;
            if (b >= 0 || disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < -Skin || t >= best) return false;
            best = Math.Max(t, 0);
            n = (m + d * t).normalized;
            return true;
        }
        #endregion
    }
}
