// Stand-in for Unity's HingeJoint2D: an Aether revolute joint between this object's body and connectedBody.
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Joints;
using AVec = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 anchor;
        public bool useLimits;
        public JointAngleLimits2D limits;

        private RevoluteJoint joint;
        private Body anchorBody;
        private JointAngleLimits2D builtLimits;

        internal bool Registered { get; private set; }

        private void Awake()
        {
            if (!Registered)
            {
                Registered = true;
                Physics2D.joints.Add(this);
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
            if (joint != null && joint.World != null)
            {
                Physics2D.World.Remove(joint);
            }
            joint = null;
            if (anchorBody != null)
            {
                Physics2D.World.Remove(anchorBody);
                anchorBody = null;
            }
        }

        internal void Sync(float dt)
        {
            Rigidbody2D own = Physics2D.Alive(this) ? GetComponent<Rigidbody2D>() : null;
            bool hasOwn = own != null && own.Simulated;
            bool hasOther = connectedBody != null && connectedBody.Simulated;
            if (!Physics2D.Alive(this) || !enabled || !gameObject.activeInHierarchy || (!hasOwn && !hasOther))
            {
                Drop();
                Registered = Physics2D.Alive(this);
                return;
            }
            if (!hasOwn)
            {
                // Unity would add a Rigidbody2D here; without one the hinge holds to this object's transform.
                Pose2 p = Pose2.Of(transform);
                bool create = anchorBody == null;
                anchorBody ??= Physics2D.World.CreateBody(new AVec(p.x, p.y), p.a, BodyType.Kinematic);
                Physics2D.Drive(anchorBody, p, dt, create);
            }
            else if (anchorBody != null)
            {
                Drop();
            }
            Body a = hasOwn ? own.Body : anchorBody;
            Body b = hasOther ? connectedBody.Body : Physics2D.Ground;
            if (joint == null || joint.World == null || joint.BodyA != a || joint.BodyB != b)
            {
                if (joint != null && joint.World != null)
                {
                    Physics2D.World.Remove(joint);
                }
                // Unlike Unity, where a new anchor moves the hinge at once, anchor is read here
                // only when the joint is rebuilt for a new pair of bodies.
                Vector3 w = transform.TransformPoint(new Vector3(anchor.x, anchor.y, 0f));
                joint = new RevoluteJoint(a, b, new AVec(w.x, w.y), true);
                Physics2D.World.Add(joint);
                builtLimits = new JointAngleLimits2D { min = float.NaN };
            }
            joint.LimitEnabled = useLimits;
            if (useLimits && (limits.min != builtLimits.min || limits.max != builtLimits.max))
            {
                joint.SetLimits(Mathf.Min(limits.min, limits.max) * Mathf.Deg2Rad, Mathf.Max(limits.min, limits.max) * Mathf.Deg2Rad);
                builtLimits = limits;
            }
        }
    }
}
