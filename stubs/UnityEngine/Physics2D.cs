// Stand-in for Unity's Physics2D and its small 2D-physics types, run on Aether.Physics2D.
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Dynamics;
using AVec = nkast.Aether.Physics2D.Common.Vector2;
using AXf = nkast.Aether.Physics2D.Common.Transform;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    [Serializable]
    public struct JointAngleLimits2D
    {
        public float min;
        public float max;
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    internal struct Pose2
    {
        public float x, y, a;

        public Pose2(float x, float y, float a)
        {
            this.x = x;
            this.y = y;
            this.a = a;
        }

        public static Pose2 Of(Transform t)
        {
            Vector3 p = t.position;
            Vector3 r = t.rotation * new Vector3(1f, 0f, 0f);
            return new Pose2(p.x, p.y, MathF.Atan2(r.y, r.x));
        }

        public static Pose2 Of(Body b) => new Pose2(b.Position.X, b.Position.Y, b.Rotation);

        public bool Near(Pose2 o) =>
            MathF.Abs(x - o.x) < 1e-5f && MathF.Abs(y - o.y) < 1e-5f && MathF.Abs(Physics2D.Wrap(a - o.a)) < 1e-5f;

        public Vector2 ToLocal(Vector3 p)
        {
            float dx = p.x - x, dy = p.y - y, c = MathF.Cos(a), s = MathF.Sin(a);
            return new Vector2(c * dx + s * dy, -s * dx + c * dy);
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<HingeJoint2D> joints = new List<HingeJoint2D>();
        private static World world;
        private static Body ground;
        private static Dictionary<(int, int, bool), Pair> touching = new Dictionary<(int, int, bool), Pair>();

        private sealed class Pair
        {
            public Collider2D a, b;
            public bool trigger;
        }

        internal static World World => world ??= new World(new AVec(gravity.x, gravity.y));

        internal static Body Ground => ground ??= World.CreateBody(AVec.Zero, 0f, BodyType.Static);

        internal static float Wrap(float a)
        {
            a %= 2f * MathF.PI;
            return a > MathF.PI ? a - 2f * MathF.PI : a < -MathF.PI ? a + 2f * MathF.PI : a;
        }

        internal static bool Alive(Component c) => c != null && c.gameObject != null;

        // Moves a transform-driven (kinematic or static) body towards its transform pose within one step.
        internal static void Drive(Body b, Pose2 target, float dt, bool teleport)
        {
            float dx = target.x - b.Position.X, dy = target.y - b.Position.Y, da = Wrap(target.a - b.Rotation);
            if (teleport || dx * dx + dy * dy > 1f || MathF.Abs(da) > 0.5f)
            {
                b.SetTransform(new AVec(target.x, target.y), target.a);
                dx = dy = da = 0f;
            }
            bool still = MathF.Abs(dx) < 1e-5f && MathF.Abs(dy) < 1e-5f && MathF.Abs(da) < 1e-5f;
            b.LinearVelocity = still ? AVec.Zero : new AVec(dx / dt, dy / dt);
            b.AngularVelocity = still ? 0f : da / dt;
        }

        public static void Simulate(float step)
        {
            if (step <= 0f)
            {
                return;
            }
            World.Gravity = new AVec(gravity.x, gravity.y);
            bodies.RemoveAll(r => !r.Registered);
            colliders.RemoveAll(c => !c.Registered);
            joints.RemoveAll(j => !j.Registered);
            Rigidbody2D[] rbs = bodies.ToArray();
            int[] depth = new int[rbs.Length];
            for (int i = 0; i < rbs.Length; i++)
            {
                for (Transform t = rbs[i].transform.parent; t != null; t = t.parent)
                {
                    depth[i]++;
                }
            }
            Array.Sort(depth, rbs);
            foreach (Rigidbody2D rb in rbs)
            {
                rb.PreStep(step);
            }
            foreach (Collider2D c in colliders.ToArray())
            {
                c.Sync(step);
            }
            foreach (Rigidbody2D rb in rbs)
            {
                rb.PreSolve();
            }
            foreach (HingeJoint2D j in joints.ToArray())
            {
                j.Sync(step);
            }
            World.Step(step);
            foreach (Rigidbody2D rb in rbs)
            {
                rb.PostStep();
            }
            Report();
        }

        internal static void Forget(Collider2D c)
        {
            List<(int, int, bool)> gone = new List<(int, int, bool)>();
            foreach (KeyValuePair<(int, int, bool), Pair> kv in touching)
            {
                if (ReferenceEquals(kv.Value.a, c) || ReferenceEquals(kv.Value.b, c))
                {
                    gone.Add(kv.Key);
                }
            }
            foreach ((int, int, bool) k in gone)
            {
                touching.Remove(k);
            }
        }

        private static void Report()
        {
            Dictionary<(int, int, bool), Pair> now = new Dictionary<(int, int, bool), Pair>();
            foreach (Collider2D c in colliders)
            {
                Fixture f = c.fixture;
                if (f == null || c.attached == null || !f.Body.Enabled)
                {
                    continue;
                }
                AXf xf = f.Body.GetTransform();
                f.Shape.ComputeAABB(out AABB box, ref xf, 0);
                World.QueryAABB(g =>
                {
                    Collider2D o = g.Tag as Collider2D;
                    if (o == null || g.Body == f.Body)
                    {
                        return true;
                    }
                    // Trigger pairs are reported whatever the body types, so two overlapping
                    // colliders with no Rigidbody2D, one of them a trigger, get OnTriggerEnter2D
                    // here, unlike Unity, where static colliders send each other no trigger
                    // messages.
                    bool trigger = f.IsSensor || g.IsSensor;
                    if (!trigger && f.Body.BodyType != BodyType.Dynamic && g.Body.BodyType != BodyType.Dynamic)
                    {
                        return true;
                    }
                    Collider2D lo = c.id < o.id ? c : o, hi = c.id < o.id ? o : c;
                    (int, int, bool) key = (lo.id, hi.id, trigger);
                    if (now.ContainsKey(key))
                    {
                        return true;
                    }
                    AXf xb = g.Body.GetTransform();
                    if (Collision.TestOverlap(f.Shape, 0, g.Shape, 0, ref xf, ref xb))
                    {
                        now[key] = new Pair { a = lo, b = hi, trigger = trigger };
                    }
                    return true;
                }, ref box);
            }
            Dictionary<(int, int, bool), Pair> before = touching;
            touching = now;
            foreach (KeyValuePair<(int, int, bool), Pair> kv in before)
            {
                Pair p = kv.Value;
                // No Exit message goes out for a pair that has lost a fixture, and Forget has
                // already removed the pairs of a disabled or destroyed collider, so that collider
                // gets no exit callbacks; Unity by default does send them when a collider is
                // disabled or destroyed.
                if (!now.ContainsKey(kv.Key) && p.a.fixture != null && p.b.fixture != null &&
                    (p.a.isTrigger || p.b.isTrigger) == p.trigger)
                {
                    Send(p, "Exit");
                }
            }
            foreach (KeyValuePair<(int, int, bool), Pair> kv in new List<KeyValuePair<(int, int, bool), Pair>>(now))
            {
                if (touching.ContainsKey(kv.Key))
                {
                    Send(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
                }
            }
        }

        private static void Send(Pair p, string phase)
        {
            if (p.trigger)
            {
                Message(p.a, "OnTrigger" + phase + "2D", p.b);
                Message(p.b, "OnTrigger" + phase + "2D", p.a);
            }
            else
            {
                Message(p.a, "OnCollision" + phase + "2D", new Collision2D { collider = p.b, otherCollider = p.a });
                Message(p.b, "OnCollision" + phase + "2D", new Collision2D { collider = p.a, otherCollider = p.b });
            }
        }

        private static void Message(Collider2D self, string name, object arg)
        {
            if (Alive(self))
            {
                self.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            foreach (Collider2D c in colliders)
            {
                if (c.Simulated && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(point) && (best == null || c.transform.position.z <= best.transform.position.z))
                {
                    best = c;
                }
            }
            return best;
        }
    }
}
