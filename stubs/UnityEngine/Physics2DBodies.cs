// Stand-in for Unity's Rigidbody2D and 2D colliders: an Aether body each, colliders as fixtures.
using System;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using AVec = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private RigidbodyConstraints2D m_Constraints;
        [SerializeField] private CollisionDetectionMode2D m_CollisionDetection;

        private Body body;
        private bool fresh;
        private Pose2 written, bodyWritten, frozenFrom;

        internal bool Registered { get; private set; }

        internal bool Simulated => Registered && body != null && body.Enabled;

        internal Body Body => body;

        public float mass
        {
            get => m_Mass;
            set
            {
                m_Mass = Math.Max(value, 1e-4f);
                UpdateMass();
            }
        }

        public float gravityScale
        {
            get => m_GravityScale;
            set => Set(ref m_GravityScale, value);
        }

        public float angularDrag
        {
            get => m_AngularDrag;
            set => Set(ref m_AngularDrag, value);
        }

        public bool isKinematic
        {
            get => m_IsKinematic;
            set => Set(ref m_IsKinematic, value);
        }

        public RigidbodyConstraints2D constraints
        {
            get => m_Constraints;
            set => Set(ref m_Constraints, value);
        }

        public bool freezeRotation
        {
            get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        public CollisionDetectionMode2D collisionDetectionMode
        {
            get => m_CollisionDetection;
            set => Set(ref m_CollisionDetection, value);
        }

        public Vector2 velocity
        {
            get => body == null ? Vector2.zero : new Vector2(body.LinearVelocity.X, body.LinearVelocity.Y);
            set
            {
                if (body != null)
                {
                    body.LinearVelocity = new AVec(value.x, value.y);
                }
            }
        }

        public float angularVelocity
        {
            get => body == null ? 0f : body.AngularVelocity * Mathf.Rad2Deg;
            set
            {
                if (body != null && !freezeRotation)
                {
                    body.AngularVelocity = value * Mathf.Deg2Rad;
                }
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (body == null || body.BodyType != BodyType.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                body.ApplyLinearImpulse(new AVec(force.x, force.y));
            }
            else
            {
                body.ApplyForce(new AVec(force.x, force.y));
            }
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            Apply();
        }

        private void Awake()
        {
            if (Registered)
            {
                return;
            }
            Registered = true;
            Physics2D.bodies.Add(this);
            Pose2 p = Pose2.Of(transform);
            body = Physics2D.World.CreateBody(new AVec(p.x, p.y), p.a, BodyType.Dynamic);
            body.Tag = this;
            body.Enabled = gameObject.activeInHierarchy;
            fresh = true;
            Apply();
        }

        private void OnEnable()
        {
            Awake();
            body.Enabled = true;
        }

        private void OnDisable()
        {
            if (body != null)
            {
                body.Enabled = false;
            }
        }

        private void OnDestroy()
        {
            Registered = false;
            if (body != null)
            {
                Physics2D.World.Remove(body);
                body = null;
            }
        }

        private void Apply()
        {
            if (body == null)
            {
                return;
            }
            BodyType type = m_IsKinematic ? BodyType.Kinematic : BodyType.Dynamic;
            if (body.BodyType != type)
            {
                // A transform-driven kinematic body carries no velocity into the dynamic state.
                body.LinearVelocity = AVec.Zero;
                body.AngularVelocity = 0f;
                body.BodyType = type;
            }
            body.FixedRotation = freezeRotation;
            body.AngularDamping = m_AngularDrag;
            body.IsBullet = m_CollisionDetection == CollisionDetectionMode2D.Continuous;
            body.IgnoreGravity = m_GravityScale == 0f;
            body.Awake = true;
            UpdateMass();
        }

        internal void UpdateMass()
        {
            if (body == null)
            {
                return;
            }
            float area = 0f;
            foreach (Fixture f in body.FixtureList)
            {
                area += f.IsSensor ? 0f : f.Shape.MassData.Area;
            }
            foreach (Fixture f in body.FixtureList)
            {
                f.Shape.Density = f.IsSensor || area <= 0f ? 0f : m_Mass / area;
            }
            body.ResetMassData();
            if (area <= 0f && body.BodyType == BodyType.Dynamic)
            {
                body.Mass = m_Mass;
            }
        }

        internal void PreStep(float dt)
        {
            if (!Physics2D.Alive(this))
            {
                OnDestroy();
                return;
            }
            body.Enabled = gameObject.activeInHierarchy;
            if (!body.Enabled)
            {
                return;
            }
            Pose2 now = Pose2.Of(transform);
            if (m_IsKinematic)
            {
                Physics2D.Drive(body, now, dt, fresh);
            }
            else if (fresh || !now.Near(written))
            {
                body.SetTransform(new AVec(now.x, now.y), now.a);
                body.Awake = true;
            }
            fresh = false;
            written = now;
            bodyWritten = Pose2.Of(body);
        }

        internal void PreSolve()
        {
            if (!Simulated || m_IsKinematic)
            {
                return;
            }
            frozenFrom = Pose2.Of(body);
            AVec v = body.LinearVelocity;
            body.LinearVelocity = new AVec((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0f : v.X,
                (m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0f : v.Y);
            if (m_GravityScale != 0f && m_GravityScale != 1f && body.Awake)
            {
                body.ApplyForce(new AVec(Physics2D.gravity.x, Physics2D.gravity.y) * ((m_GravityScale - 1f) * body.Mass));
            }
        }

        internal void PostStep()
        {
            if (!Simulated || m_IsKinematic)
            {
                return;
            }
            if ((m_Constraints & RigidbodyConstraints2D.FreezePosition) != 0)
            {
                bool fx = (m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0;
                bool fy = (m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
                AVec p = body.Position, v = body.LinearVelocity;
                body.Position = new AVec(fx ? frozenFrom.x : p.X, fy ? frozenFrom.y : p.Y);
                body.LinearVelocity = new AVec(fx ? 0f : v.X, fy ? 0f : v.Y);
            }
            Pose2 b = Pose2.Of(body);
            if (b.Near(bodyWritten))
            {
                return;
            }
            Transform t = transform;
            t.position = new Vector3(b.x, b.y, t.position.z);
            float turn = Physics2D.Wrap(b.a - Pose2.Of(t).a);
            if (turn != 0f)
            {
                t.rotation = Quaternion.Euler(0f, 0f, turn * Mathf.Rad2Deg) * t.rotation;
            }
            bodyWritten = b;
            written = Pose2.Of(t);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        private static int lastId;

        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        public Vector2 offset;

        internal readonly int id = ++lastId;
        internal Fixture fixture;
        internal Rigidbody2D attached;
        private Body ownBody;
        private float[] shape = new float[8], built = new float[8];
        private float builtFriction, builtBounce;
        private bool builtTrigger;

        internal bool Registered { get; private set; }

        internal bool Simulated => Physics2D.Alive(this) && enabled && gameObject.activeInHierarchy;

        // Fills shape[] with the collider's geometry in the frame's coordinates; false when it has no area.
        internal abstract bool Geometry(Pose2 frame, float[] shape);

        internal abstract Shape MakeShape(float[] shape);

        internal abstract bool Contains(Vector2 point);

        private void Awake()
        {
            if (!Registered)
            {
                Registered = true;
                Physics2D.colliders.Add(this);
            }
        }

        private void OnEnable()
        {
            Awake();
        }

        private void OnDisable()
        {
            Drop();
        }

        private void OnDestroy()
        {
            Drop();
            Registered = false;
        }

        private void Drop()
        {
            DropFixture();
            if (ownBody != null)
            {
                Physics2D.World.Remove(ownBody);
                ownBody = null;
            }
            Physics2D.Forget(this);
        }

        private void DropFixture()
        {
            if (fixture != null)
            {
                if (fixture.Body?.World != null)
                {
                    fixture.Body.Remove(fixture);
                }
                fixture = null;
                if (Physics2D.Alive(attached))
                {
                    attached.UpdateMass();
                }
            }
            attached = null;
        }

        private Rigidbody2D FindOwner()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                if (rb != null && rb.Simulated)
                {
                    return rb;
                }
            }
            return null;
        }

        internal void Sync(float dt)
        {
            if (!Simulated)
            {
                if (fixture != null || ownBody != null)
                {
                    Drop();
                }
                if (!Physics2D.Alive(this))
                {
                    Registered = false;
                }
                return;
            }
            Rigidbody2D rb = FindOwner();
            Pose2 frame = Pose2.Of(rb != null ? rb.transform : transform);
            Body body;
            if (rb != null)
            {
                if (ownBody != null)
                {
                    DropFixture();
                    Physics2D.World.Remove(ownBody);
                    ownBody = null;
                }
                body = rb.Body;
            }
            else
            {
                bool create = ownBody == null;
                if (create)
                {
                    // A collider with no simulated Rigidbody2D above it gets its own kinematic
                    // body, which Drive moves by velocity towards the transform, where Unity
                    // treats such a collider as static.
                    ownBody = Physics2D.World.CreateBody(new AVec(frame.x, frame.y), frame.a, BodyType.Kinematic);
                }
                Physics2D.Drive(ownBody, frame, dt, create);
                body = ownBody;
            }
            bool solid = Geometry(frame, shape);
            float friction = sharedMaterial != null ? sharedMaterial.friction : 0.4f;
            float bounce = sharedMaterial != null ? sharedMaterial.bounciness : 0f;
            bool same = fixture != null && fixture.Body == body && builtTrigger == isTrigger && builtFriction == friction && builtBounce == bounce;
            for (int i = 0; same && i < shape.Length; i++)
            {
                same = MathF.Abs(shape[i] - built[i]) < 1e-4f;
            }
            if (same || (!solid && fixture == null))
            {
                return;
            }
            DropFixture();
            if (solid)
            {
                fixture = body.CreateFixture(MakeShape(shape));
                fixture.IsSensor = isTrigger;
                fixture.Friction = friction;
                fixture.Restitution = bounce;
                fixture.Tag = this;
                attached = rb;
                Array.Copy(shape, built, shape.Length);
                builtTrigger = isTrigger;
                builtFriction = friction;
                builtBounce = bounce;
            }
            if (rb != null)
            {
                rb.UpdateMass();
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Geometry(Pose2 frame, float[] shape)
        {
            for (int i = 0; i < 4; i++)
            {
                float sx = i == 1 || i == 2 ? 0.5f : -0.5f, sy = i >= 2 ? 0.5f : -0.5f;
                Vector2 p = frame.ToLocal(transform.TransformPoint(new Vector3(offset.x + sx * size.x, offset.y + sy * size.y, 0f)));
                shape[2 * i] = p.x;
                shape[2 * i + 1] = p.y;
            }
            float ux = shape[2] - shape[0], uy = shape[3] - shape[1], vx = shape[6] - shape[0], vy = shape[7] - shape[1];
            return ux * ux + uy * uy > 2.5e-5f && vx * vx + vy * vy > 2.5e-5f;
        }

        internal override Shape MakeShape(float[] shape)
        {
            Vertices v = new Vertices(4);
            for (int i = 0; i < 4; i++)
            {
                v.Add(new AVec(shape[2 * i], shape[2 * i + 1]));
            }
            v.ForceCounterClockWise();
            return new PolygonShape(v, 1f);
        }

        internal override bool Contains(Vector2 point)
        {
            float[] s = new float[8];
            if (!Geometry(new Pose2(0f, 0f, 0f), s))
            {
                return false;
            }
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                float cross = (s[2 * j] - s[2 * i]) * (point.y - s[2 * i + 1]) - (s[2 * j + 1] - s[2 * i + 1]) * (point.x - s[2 * i]);
                int side = cross > 0f ? 1 : cross < 0f ? -1 : 0;
                if (side != 0 && sign != 0 && side != sign)
                {
                    return false;
                }
                sign = side != 0 ? side : sign;
            }
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Geometry(Pose2 frame, float[] shape)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            Vector3 ex = t.TransformPoint(new Vector3(offset.x + 1f, offset.y, 0f)) - c;
            Vector3 ey = t.TransformPoint(new Vector3(offset.x, offset.y + 1f, 0f)) - c;
            Vector2 p = frame.ToLocal(c);
            Array.Clear(shape);
            shape[0] = p.x;
            shape[1] = p.y;
            shape[2] = radius * MathF.Max(new Vector2(ex.x, ex.y).magnitude, new Vector2(ey.x, ey.y).magnitude);
            return shape[2] > 1e-5f;
        }

        internal override Shape MakeShape(float[] shape)
        {
            return new CircleShape(shape[2], 1f) { Position = new AVec(shape[0], shape[1]) };
        }

        internal override bool Contains(Vector2 point)
        {
            float[] s = new float[8];
            return Geometry(new Pose2(0f, 0f, 0f), s) && (new Vector2(s[0], s[1]) - point).sqrMagnitude <= s[2] * s[2];
        }
    }
}
