/*
 * Configures a level element's transform, collider, body, movement and behaviour parts from level
 * data, and lets gravity pieces fall once the game starts. Awake subscribes to BattleController's
 * GameStartEvent. In special sections, Awake also gives the element's existing colliders a default
 * friction material and freezes any Rigidbody2D already present. InitComponent is the data-driven
 * path: it picks default friction, mass and magnetism rate from BattleModel's DefaultPhysicConfig
 * by element and hero type, and lets values in the data override them. It then adds a body,
 * movement, iron, hero, trap or end parts as needed, scales mass by the element's size and
 * notifies the controller. OnGameStart unsubscribes and, if UseGravity was set, makes the body
 * dynamic after the next physics step.
 */
using UnityEngine;
using System.Collections;


namespace DalneLio.Magnetism.Battle
{
    public class ElementComponent : MonoBehaviour
    {
        /// <summary>
        /// Chooses which default friction InitSpecialSectionComponent applies; InitComponent
        /// overwrites it from the element data.
        /// </summary>
        public ElementComponentType ComponentType;
        /// <summary>
        /// Set true by InitComponent when the resolved physic type is UseGravity; OnGameStart reads
        /// it to decide whether to release the body.
        /// </summary>
        public bool UseGravity;

        /// <summary>
        /// Awake runs before any InitComponent call on this object, so the special-section branch
        /// only acts on colliders and bodies the object already carries.
        /// </summary>
        private void Awake()
        {
            //初始化根组件的静态关卡设计师手动赋值的碰撞及摩擦属性
            if (BattleController.Instance.IsSpecialSection)
            {
                InitSpecialSectionComponent();

                // A kinematic body stays put until OnGameStart, and only objects with UseGravity
                // true are released there.
                Rigidbody2D rigid2D = this.GetComponent<Rigidbody2D>();
                if (rigid2D != null)
                {
                    rigid2D.isKinematic = true;
                }
            }
            // Paired with the removals in OnGameStart and OnDestroy; removing a handler that is no
            // longer subscribed does nothing, so both removals can run.
            BattleController.Instance.GameStartEvent += OnGameStart;
        }

        /// <summary>
        /// Only colliders with no shared material get one, so materials already assigned keep their
        /// friction. The Hero case needs a SectionHero on the same object, and element types not
        /// listed leave friction at 0.
        /// </summary>
        public void InitSpecialSectionComponent()
        {
            PhysicConfigData physicConfig = BattleModel.Instance.DefaultPhysicConfig;
            float friction = 0;
            switch (this.ComponentType)
            {
                case ElementComponentType.Hero:
                    SectionHeroType tmpHeroType =this.GetComponent<SectionHero>().SelfHeroType;
                    switch (tmpHeroType)
                    {
                        case SectionHeroType.BlueCube:
                            friction = physicConfig.CubeHeroFriction;
                            break;
                        case SectionHeroType.RedCube:
                            friction = physicConfig.CubeHeroFriction;
                            break;
                        case SectionHeroType.BlueCircle:
                            friction = physicConfig.CircleHeroFriction;
                            break;
                        case SectionHeroType.RedCircle:
                            friction = physicConfig.CircleHeroFriction;
                            break;
                    }
                    break;
                case ElementComponentType.FlatBlock:
                case ElementComponentType.LinearBlock:
                    friction = physicConfig.BlockFriction;
                    break;
                case ElementComponentType.IronBar:
                    friction = physicConfig.IronBarFriction;
                    break;
                case ElementComponentType.Trap:
                    friction = physicConfig.TrapFriction;
                    break;
                case ElementComponentType.EndPoint:
                    friction = physicConfig.EndStoneFriction;
                    break;
            }

            // GetComponents returns only this object's colliders, not those on children.
            Collider2D[] coll = this.GetComponents<Collider2D>();
            for (int i = 0; i < coll.Length; i++)
            {
                if (coll[i].sharedMaterial == null)
                {
                    // Each collider gets its own new material, so editing one collider's friction
                    // later does not change another's.
                    coll[i].sharedMaterial = new PhysicsMaterial2D();
                    coll[i].sharedMaterial.friction = friction;
                }
            }
        }

        /// <summary>
        /// Must be called once per spawned element, after it is instantiated. isAxleChild forces
        /// the UseGravity physic type whatever the data says. Returns this element's GameObject.
        /// </summary>
        public GameObject InitComponent(IElementComponent component, bool isAxleChild)
        {
            //初始化本组件
            ComponentType = component.ComponentType;

            PhysicConfigData physicConfig = BattleModel.Instance.DefaultPhysicConfig;
            float friction = 0;
            float mass = 0;
            // Placeholder that is replaced by the cast below; it is read only when the element is
            // a Hero.
            SectionHeroData heroData = new SectionHeroData();
            // Fallback magnetism response radius for heroes and iron bars whose data gives a
            // RespondRadius of zero or less.
            float radius = physicConfig.FingerMagnetismRadius;

            //初始化通用属性
            this.transform.localPosition = component.CommonData.LocalPosition;
            // A Y rotation of 180 mirrors the sprite while Z still carries the level's rotation.
            if (component.CommonData.IsMirrorRotate)
            {
                this.transform.localEulerAngles = new Vector3(0,180,component.CommonData.LocalRotation);
            }
            else
            {
                this.transform.localEulerAngles = new Vector3(0, 0, component.CommonData.LocalRotation);
            }
            // Heroes apply the sorting order to their child visual through a coroutine; every
            // other element needs a SpriteRenderer on this object.
            if (component.ComponentType != ElementComponentType.Hero)
                this.GetComponent<SpriteRenderer>().sortingOrder = component.CommonData.OrderInLayer;
            else
                StartCoroutine(this.GetComponentInChildren<HeroVisualAdapter>().InitHeroVisual(component.CommonData.OrderInLayer));

            // Stays 0 for blocks, traps and end points; only heroes and iron bars read it.
            float linearReactionRate = 0;

            //初始化物理属性、静态属性
            switch (component.ComponentType)
            {
                case ElementComponentType.Hero:
                    // The data object must be a SectionHeroData whenever its type is Hero, or this
                    // cast throws InvalidCastException.
                    heroData = (SectionHeroData)component;
                    switch (heroData.HeroType)
                    {
                        case SectionHeroType.BlueCube:
                            friction = physicConfig.CubeHeroFriction;
                            mass = physicConfig.CubeHeroMass;
                            linearReactionRate = physicConfig.BlueCubeMagnetismRate;
                            break;
                        case SectionHeroType.RedCube:
                            friction = physicConfig.CubeHeroFriction;
                            mass = physicConfig.CubeHeroMass;
                            linearReactionRate = physicConfig.RedCubeMagnetismRate;
                            break;
                        case SectionHeroType.BlueCircle:
                            friction = physicConfig.CircleHeroFriction;
                            mass = physicConfig.CircleHeroMass;
                            linearReactionRate = physicConfig.BlueCircleMagnetismRate;
                            break;
                        case SectionHeroType.RedCircle:
                            friction = physicConfig.CircleHeroFriction;
                            mass = physicConfig.CircleHeroMass;
                            linearReactionRate = physicConfig.RedCircleMagnetismRate;
                            break;
                    }
                    break;
                case ElementComponentType.FlatBlock:
                case ElementComponentType.LinearBlock:
                    friction = physicConfig.BlockFriction;
                    mass = physicConfig.BlockMass;
                    break;
                case ElementComponentType.IronBar:
                    friction = physicConfig.IronBarFriction;
                    mass = physicConfig.IronBarMass;
                    linearReactionRate = physicConfig.IronMagnetismRate;
                    break;
                case ElementComponentType.Trap:
                    friction = physicConfig.TrapFriction;
                    mass = physicConfig.TrapMass;
                    break;
                case ElementComponentType.EndPoint:
                    friction = physicConfig.EndStoneFriction;
                    mass = physicConfig.EndStoneMass;
                    break;
            }

            ComponentPhysicType physicType = component.CommonData.PhysicType;
            // Axle children always get a body that is released at game start.
            if (isAxleChild)
                physicType = ComponentPhysicType.UseGravity;
            // Assumes a Collider2D exists. With type None it is destroyed, and Destroy takes
            // effect at the end of the frame.
            Collider2D collider = this.GetComponent<Collider2D>();
            switch (physicType)
            {
                case ComponentPhysicType.None:
                    Destroy(collider);
                    break;
                case ComponentPhysicType.Collidable:
                case ComponentPhysicType.Physic:
                case ComponentPhysicType.UseGravity:
                    collider.sharedMaterial = new PhysicsMaterial2D();
                    // A negative Friction means use the type default, while 0 is kept as
                    // frictionless. For example, an iron bar with -1 gets IronBarFriction, and one
                    // with 0 gets 0.
                    collider.sharedMaterial.friction = component.CommonData.Friction < 0 ? friction : component.CommonData.Friction;
                    break;
            }
            // Physic and UseGravity elements get a body; Collidable elements keep only a static
            // collider.
            switch (physicType)
            {
                case ComponentPhysicType.Physic:
                case ComponentPhysicType.UseGravity:
                    Rigidbody2D rigid2D = this.gameObject.AddComponent<Rigidbody2D>();
                    // A Mass of zero or less falls back to the type default. This is the base
                    // mass, and it is multiplied by massMultiplyFactor further down.
                    rigid2D.mass = (component.CommonData.Mass <= 0 ? mass : component.CommonData.Mass);
                    // Nothing in this class makes a Physic body dynamic; only UseGravity bodies
                    // are released in CoActiveRigidbody.
                    rigid2D.isKinematic = true;
                    rigid2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                    break;
            }
            switch (physicType)
            {
                case ComponentPhysicType.UseGravity:
                    UseGravity = true;
                    break;
            }

            //初始化移动路线
            switch (component.CommonData.MoveType)
            {
                // Linear and Circle moves add a SectionMovement; any other move type adds none.
                case MovementType.Linear:
                    SectionMovement sectionMovement = this.gameObject.AddComponent<SectionMovement>();
                    sectionMovement.InitLinearMove(component.CommonData.LinearData);
                    break;
                case MovementType.Circle:
                    SectionMovement sectionMovementCircle = this.gameObject.AddComponent<SectionMovement>();
                    sectionMovementCircle.InitCircleMove(component.CommonData.CircleData);
                    break;
            }

            //初始化个性化属性
            float massMultiplyFactor = 1;
            // The size factor starts at 1, so element types with no case below leave mass
            // unscaled.
            switch (component.ComponentType)
            {
                case ElementComponentType.Hero:
                    // A hero's area grows with the square of its scale. At Scale 1.5 the factor is
                    // 2.25, so a magnetism rate of 2 becomes 4.5 and the body mass is multiplied
                    // by 2.25.
                    massMultiplyFactor = heroData.Scale * heroData.Scale;
                    this.transform.localScale = new Vector3(heroData.Scale, heroData.Scale, 1);

                    //添加铁管
                    switch (heroData.HeroType)
                    {
                        case SectionHeroType.BlueCube:
                        case SectionHeroType.BlueCircle:
                            PositiveIron pi = this.gameObject.AddComponent<PositiveIron>();
                            // A data MagnetismRate of zero or less uses the type default before
                            // the area factor is applied. A RespondRadius of zero or less uses
                            // FingerMagnetismRadius.
                            pi.InitPositiveIron((heroData.MagnetismRate <= 0 ? linearReactionRate : heroData.MagnetismRate) * massMultiplyFactor, heroData.RespondRadius <= 0 ? radius : heroData.RespondRadius);
                            break;
                        case SectionHeroType.RedCube:
                        case SectionHeroType.RedCircle:
                            NegativeIron ni = this.gameObject.AddComponent<NegativeIron>();
                            ni.InitNegativeIron((heroData.MagnetismRate <= 0 ? linearReactionRate : heroData.MagnetismRate) * massMultiplyFactor, heroData.RespondRadius <= 0 ? radius : heroData.RespondRadius);
                            break;
                    }
                    // SectionHero is added after the iron part, so both exist on the object by the
                    // time InitComponent returns.
                    this.gameObject.AddComponent<SectionHero>().InitSectionHero(heroData.HeroType);
                    break;
                case ElementComponentType.FlatBlock:
                    FlatBlockData flatBlockData = (FlatBlockData)component;
                    // The factor is the block's area; a 2 by 3 block multiplies its mass by 6.
                    massMultiplyFactor = flatBlockData.Width * flatBlockData.Height;
                    this.transform.localScale = new Vector3(flatBlockData.Width, flatBlockData.Height, 1);
                    break;
                case ElementComponentType.LinearBlock:
                    LinearBlockData linearBlockData = (LinearBlockData)component;
                    massMultiplyFactor = linearBlockData.Length;
                    // The listed linear types stretch along Y; all others stretch along X.
                    switch (linearBlockData.LinearType)
                    {
                        case LinearBlockType.BarWood:
                        case LinearBlockType.OneDecoration1:
                        case LinearBlockType.OneDecoration2:
                        case LinearBlockType.OneStick1:
                            this.transform.localScale = new Vector3(1, linearBlockData.Length, 1);
                            break;
                        default:
                            this.transform.localScale = new Vector3(linearBlockData.Length, 1, 1);
                            break;
                    }
                    break;
                case ElementComponentType.IronBar:
                    IronBarData ironBarData = (IronBarData)component;
                    // Both mass and magnetism grow with length; a bar of length 4 using default
                    // rate r gets rate 4r.
                    massMultiplyFactor = ironBarData.Length;
                    this.transform.localScale = new Vector3(ironBarData.Length, 1, 1);

                    //添加铁管
                    PositiveIron bar_pi = this.gameObject.AddComponent<PositiveIron>();
                    bar_pi.InitPositiveIron((ironBarData.MagnetismRate <= 0 ? linearReactionRate : ironBarData.MagnetismRate) * massMultiplyFactor, ironBarData.RespondRadius <= 0 ? radius : ironBarData.RespondRadius);
                    break;
                case ElementComponentType.Trap:
                    TrapData trapData = (TrapData)component;
                    massMultiplyFactor = trapData.Length;
                    this.transform.localScale = new Vector3(trapData.Length, 1, 1);

                    //碰触陷阱处理
                    this.gameObject.AddComponent<SectionTrap>();
                    break;
                case ElementComponentType.EndPoint:
                    EndPointData endData = (EndPointData)component;
                    massMultiplyFactor = endData.Length;

                    //碰触终点处理
                    switch (endData.StoneType)
                    {
                        // Stick stones stretch along Y; every other stone type stretches along X.
                        case EndPointStoneType.Stick:
                            this.transform.localScale = new Vector3(1, endData.Length, 1);
                            break;
                        default:
                            this.transform.localScale = new Vector3(endData.Length, 1, 1);
                            break;
                    }
                    this.gameObject.AddComponent<SectionEnd>().InitSectionEnd(endData.ColorType, endData.StoneType);
                    break;
            }

            // Only an element that has a body has its mass scaled. For example, a 2 by 3 FlatBlock
            // with data Mass 0 and BlockMass 1 ends at mass 6.
            Rigidbody2D child_rigid2D = this.GetComponent<Rigidbody2D>();
            if (child_rigid2D != null)
            {
                child_rigid2D.mass *= massMultiplyFactor;
            }

            // Notifies the controller only after every part has been added and configured.
            BattleController.Instance.NotifyComponentCreate();

            return this.gameObject;
        }

        /// <summary>
        /// Unsubscribes first, so a later GameStartEvent does not run this a second time.
        /// </summary>
        private void OnGameStart()
        {
            BattleController.Instance.GameStartEvent -= OnGameStart;
            //设置受重力影响的静态挂件可受力
            if (UseGravity)
            {
                StartCoroutine(CoActiveRigidbody());
            }
        }

        private IEnumerator CoActiveRigidbody()
        {
            // Waits for the next physics step to finish before making the body dynamic.
            yield return new WaitForFixedUpdate();
            Rigidbody2D rigid2D = this.GetComponent<Rigidbody2D>();
            if (rigid2D != null)
            {
                rigid2D.isKinematic = false;
            }
        }

        /// <summary>
        /// Needs a BoxCollider2D. The collider offset is added to localPosition without applying
        /// scale or rotation.
        /// </summary>
        public Vector2 GetColliderOffset()
        {
            Vector2 offset = this.GetComponent<BoxCollider2D>().offset;
            return new Vector2(offset.x + this.transform.localPosition.x, offset.y + this.transform.localPosition.y);
        }

        /// <summary>
        /// Multiplies the box size by localScale per axis and ignores rotation; a size of (1,1) at
        /// scale (4,1) returns (4,1).
        /// </summary>
        public Vector2 GetColliderSize()
        {
            Vector2 size = this.GetComponent<BoxCollider2D>().size;
            return new Vector2(size.x * this.transform.localScale.x, size.y * this.transform.localScale.y);
        }


        /// <summary>
        /// Covers objects destroyed before the game starts, which never reached the removal in
        /// OnGameStart.
        /// </summary>
        private void OnDestroy()
        {
            BattleController.Instance.GameStartEvent -= OnGameStart;
        }
    }
}
