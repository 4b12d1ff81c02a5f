/*
 * Builds one level element from its data: it positions the element, attaches a SectionMovement
 * when the data asks for linear or circular motion, and loads one child prefab per component.
 * Children load through Resources, or, for maps at or past Tags.loadOnlineFromMapID, partly from a
 * per-map asset bundle. Each loaded child gets an ElementComponent initialised with its data. For
 * axle elements, the children are gathered under a new ElementRoot body when the controller raises
 * ElementCreatedEvent; that body is hinged to this object, takes their merged mass and gets
 * rebuilt block colliders. On GameStartEvent the hinged body is made dynamic one physics step
 * later.
 */
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism.Battle
{
    public class SectionElement : MonoBehaviour
    {
        /// <summary>
        /// Cosine of 45°, about 0.7071. In CreateAxleSystem a child whose z rotation has an
        /// absolute cosine above this lies closer to horizontal than to vertical.
        /// </summary>
        private static readonly float XAxleAngle = Mathf.Cos(45.0f * Mathf.Deg2Rad);

        /// <summary>
        /// Number of components in the element data, later reused as the sprite sorting order of an
        /// axle system.
        /// </summary>
        private int componentCount;
        /// <summary>
        /// Copied from the data so that OnElementCreated, which runs later from an event, knows
        /// whether to build the axle system.
        /// </summary>
        private bool isAxle;

        /// <summary>
        /// Awake runs before any outside call such as InitElement can reach this instance, so both
        /// handlers are attached from the start; OnDestroy removes them again.
        /// </summary>
        void Awake()
        {
            BattleController.Instance.ElementCreatedEvent += OnElementCreated;
            BattleController.Instance.GameStartEvent += OnGameStart;
        }

        /// <summary>
        /// 初始化关卡元素
        /// </summary>
        /// <param name="element">关卡元素数据</param>
        public GameObject InitElement(SectionElementData element)
        {
            // Each component is loaded by its own coroutine, so this method returns before any
            // child exists. Children appear as their loads finish, in whatever order those loads
            // complete.
            componentCount = element.Components.Length;
            isAxle = element.IsAxle;

            // The local position is set before movement setup. InitLinearMove then replaces it
            // with the start point, and InitCircleMove reparents this object while keeping its
            // world pose.
            transform.localPosition = element.LocalPosition;

            // Any other MoveType adds no SectionMovement, and the element stays static.
            switch (element.MoveType)
            {
                case MovementType.Linear:
                    gameObject.AddComponent<SectionMovement>().InitLinearMove(element.LinearData);
                    break;
                case MovementType.Circle:
                    gameObject.AddComponent<SectionMovement>().InitCircleMove(element.CircleData);
                    break;
            }

            for (int i = 0; i < element.Components.Length; ++i)
            {
                // Map IDs at or above Tags.loadOnlineFromMapID use CreateComponentOnLine, which
                // can fetch from an asset bundle; lower IDs load everything from Resources.
                if (BattleManager.Instance.CurrentMap >= Tags.loadOnlineFromMapID)
                {
                    StartCoroutine(CreateComponentOnLine(element.Components[i], isAxle));
                }
                else
                {
                    StartCoroutine(CreateComponent(element.Components[i], isAxle));
                }
            }

            return gameObject;
        }

        /// <summary>
        /// 创建组件对象
        /// </summary>
        /// <param name="component">组件数据</param>
        /// <param name="isAxleChild">是否是轴系统的子组件</param>
        IEnumerator CreateComponent(IElementComponent component, bool isAxleChild)
        {
            string prefabPath = null;

            // Maps component data to a Resources path. Heroes, traps, end stones, box wood and bar
            // wood use shared Common prefabs, while other blocks and iron bars come from the
            // current map's folder; for example, map 3 with a flat type named X gives "Map3/X".
            switch (component.ComponentType)
            {
                case ElementComponentType.Hero:
                    SectionHeroData heroData = (SectionHeroData)component;
                    switch (heroData.HeroType)
                    {
                        case SectionHeroType.BlueCube:
                            prefabPath = "Common/BlueCube";
                            break;
                        case SectionHeroType.RedCube:
                            prefabPath = "Common/RedCube";
                            break;
                        case SectionHeroType.BlueCircle:
                            prefabPath = "Common/BlueCircle";
                            break;
                        case SectionHeroType.RedCircle:
                            prefabPath = "Common/RedCircle";
                            break;
                    }
                    break;
                case ElementComponentType.FlatBlock:
                    FlatBlockData flatData = (FlatBlockData)component;
				// The map-folder path is built first and then replaced for BoxWood, which comes
				// from Common on every map.
				prefabPath = string.Format("Map{0}/{1}", BattleManager.Instance.CurrentMap, flatData.FlatType);
				if(flatData.FlatType==FlatBlockType.BoxWood)
                        prefabPath = "Common/BoxWood";
                    break;
                case ElementComponentType.LinearBlock:
                    LinearBlockData linearData = (LinearBlockData)component;
                    switch (linearData.LinearType)
                    {
                        case LinearBlockType.BarWood:
                            prefabPath = "Common/BarWood";
                            break;
                        case LinearBlockType.Floor:
                            // Floor and iron bar names join the map's prefab prefix and a fixed
                            // suffix, so prefix P on map 2 gives "Map2/PFloor".
                            prefabPath = string.Format("Map{0}/{1}Floor", BattleManager.Instance.CurrentMap, BattleManager.Instance.CurrentMapPrefabPrefix);
                            break;
						default:
							// Any other linear type uses its enum name as the prefab name inside
							// the map folder.
							prefabPath = string.Format("Map{0}/{1}", BattleManager.Instance.CurrentMap, linearData.LinearType);
						break;
                    }
                    break;
                case ElementComponentType.IronBar:
                    prefabPath = string.Format("Map{0}/{1}IronBar", BattleManager.Instance.CurrentMap, BattleManager.Instance.CurrentMapPrefabPrefix);
                    break;
                case ElementComponentType.Trap:
                    TrapData trapData = (TrapData)component;
                    switch (trapData.TrapType)
                    {
                        case SectionTrapType.WhiteTrap:
                            prefabPath = "Common/Trap0";
                            break;
                        case SectionTrapType.GreenTrap:
                            prefabPath = "Common/Trap1";
                            break;
                        case SectionTrapType.SingleTrap:
                            prefabPath = "Common/Trap2";
                            break;
                    }
                    break;
                case ElementComponentType.EndPoint:
                    EndPointData endData = (EndPointData)component;
                    switch (endData.StoneType)
                    {
                        case EndPointStoneType.Normal:
                            prefabPath = "Common/EndStone0";
                            break;
                        case EndPointStoneType.SnowCovered:
                            prefabPath = "Common/EndStone1";
                            break;
                        case EndPointStoneType.Stick:
                            prefabPath = "Common/EndStone2";
                            break;
                        case EndPointStoneType.Thin:
                            prefabPath = "Common/EndStone3";
                            break;
                    }
                    break;
            }

            // Waits for the asynchronous load, then instantiates the prefab and parents it with
            // worldPositionStays false, so its prefab-local transform becomes relative to this
            // element.
            ResourceRequest request = Resources.LoadAsync<GameObject>(prefabPath);
            yield return request;
            GameObject go = Instantiate(request.asset as GameObject);
            go.transform.SetParent(transform, false);
             // ElementComponent is added at runtime and receives the axle flag along with its
             // data.
             go.AddComponent<ElementComponent>().InitComponent(component, isAxleChild);

        }

        /// <summary>
        /// Uses the same mapping as CreateComponent, except that map-specific prefabs get a
        /// "prefabs/" prefix instead of "Map{n}/". The first path segment then selects the loading
        /// route.
        /// </summary>
        IEnumerator CreateComponentOnLine(IElementComponent component, bool isAxleChild)
        {
            string prefabPath = null;

            switch (component.ComponentType)
            {
                case ElementComponentType.Hero:
                    SectionHeroData heroData = (SectionHeroData)component;
                    switch (heroData.HeroType)
                    {
                        case SectionHeroType.BlueCube:
                            prefabPath = "Common/BlueCube";
                            break;
                        case SectionHeroType.RedCube:
                            prefabPath = "Common/RedCube";
                            break;
                        case SectionHeroType.BlueCircle:
                            prefabPath = "Common/BlueCircle";
                            break;
                        case SectionHeroType.RedCircle:
                            prefabPath = "Common/RedCircle";
                            break;
                    }
                    break;
                case ElementComponentType.FlatBlock:
                    FlatBlockData flatData = (FlatBlockData)component;
                    // For example, flat type X gives "prefabs/X"; only the part after the slash is
                    // used later, as the bundle asset name.
                    prefabPath = string.Format("prefabs/{0}", flatData.FlatType);
                    switch (flatData.FlatType)
                    {
                        case FlatBlockType.BoxWood:
                            prefabPath = "Common/BoxWood";
                            break;
                    }
                    break;
                case ElementComponentType.LinearBlock:
                    LinearBlockData linearData = (LinearBlockData)component;
                    switch (linearData.LinearType)
                    {
                        case LinearBlockType.BarWood:
                            prefabPath = "Common/BarWood";
                            break;
                        case LinearBlockType.Floor:
                                prefabPath = string.Format("prefabs/{0}Floor", BattleManager.Instance.CurrentMapPrefabPrefix);
                            break;
						default:
							prefabPath = string.Format("prefabs/{0}", linearData.LinearType);
							break;
                    }
                    break;
                case ElementComponentType.IronBar:
                        prefabPath = string.Format("prefabs/{0}IronBar", BattleManager.Instance.CurrentMapPrefabPrefix);
                    break;
                case ElementComponentType.Trap:
                    TrapData trapData = (TrapData)component;
                    switch (trapData.TrapType)
                    {
                        case SectionTrapType.WhiteTrap:
                            prefabPath = "Common/Trap0";
                            break;
                        case SectionTrapType.GreenTrap:
                            prefabPath = "Common/Trap1";
                            break;
                        case SectionTrapType.SingleTrap:
                            prefabPath = "Common/Trap2";
                            break;
                    }
                    break;
                case ElementComponentType.EndPoint:
                    EndPointData endData = (EndPointData)component;
                    switch (endData.StoneType)
                    {
                        case EndPointStoneType.Normal:
                            prefabPath = "Common/EndStone0";
                            break;
                        case EndPointStoneType.SnowCovered:
                            prefabPath = "Common/EndStone1";
                            break;
                        case EndPointStoneType.Stick:
                            prefabPath = "Common/EndStone2";
                            break;
                        case EndPointStoneType.Thin:
                            prefabPath = "Common/EndStone3";
                            break;
                    }
                    break;
            }
            // Paths starting with "Common" still load from Resources. Every other path loads from
            // the bundle "newprefabs/section{map}.prefab" using its second segment; for example,
            // "prefabs/PFloor" on map 12 loads asset "PFloor" from "newprefabs/section12.prefab".
            if (prefabPath.Split('/')[0].Equals("Common"))
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>(prefabPath);
                yield return request;
                GameObject go = Instantiate(request.asset as GameObject);
                go.transform.SetParent(transform, false);
                go.AddComponent<ElementComponent>().InitComponent(component, isAxleChild);
            }
            else
            {
                // On this branch the coroutine ends without waiting, and the child is created
                // whenever the callback runs.
                AssetLoadManager.Instance.LoadObject<GameObject>("newprefabs/section" + BattleManager.Instance.CurrentMap + ".prefab",
                    prefabPath.Split('/')[1],
                    (obj) =>
                    {
                        GameObject go = Instantiate(obj);
                        go.transform.SetParent(transform, false);
                        go.AddComponent<ElementComponent>().InitComponent(component, isAxleChild);
                    });
            }

        }

        /// <summary>
        /// Removes itself first, so the axle system is built at most once even if the event fires
        /// again.
        /// </summary>
        void OnElementCreated()
        {
            BattleController.Instance.ElementCreatedEvent -= OnElementCreated;
            if (isAxle)
            {
                // componentCount is passed as the sorting order for this element's sprite.
                CreateAxleSystem(componentCount);
            }
        }

        /// <summary>
        /// Only elements that got a HingeJoint2D in CreateAxleSystem pass this check, so non-axle
        /// elements do nothing here.
        /// </summary>
        void OnGameStart()
        {
            HingeJoint2D joint = GetComponent<HingeJoint2D>();
            if (joint != null && joint.connectedBody != null)
            {
                StartCoroutine(CoActiveRigidbody(joint.connectedBody));
            }
        }

        IEnumerator CoActiveRigidbody(Rigidbody2D rigid2D)
        {
            // The hinged body stays kinematic until the fixed update after game start; from then
            // on physics drives its swing about the hinge.
            yield return new WaitForFixedUpdate();
            rigid2D.isKinematic = false;
        }

        /// <summary>
        /// 创建轴关卡
        /// </summary>
        void CreateAxleSystem(int sortOrder)
        {
            // Expects a SpriteRenderer on this object.
            GetComponent<SpriteRenderer>().sortingOrder = sortOrder;
            // ElementRoot starts unparented at this object's world position. It copies the first
            // child's rotation, which is read before any child is moved.
            Transform elementRoot = new GameObject("ElementRoot").transform;
            elementRoot.position = transform.position;
            elementRoot.localEulerAngles = transform.GetChild(0).localEulerAngles;
            // The root gets continuous collision detection and a tiny starting mass, which grows
            // by each merged child mass.
            Rigidbody2D rigid = elementRoot.gameObject.AddComponent<Rigidbody2D>();
            rigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rigid.mass = 0.001f;
            // The hinge sits on this object and holds ElementRoot, which stays kinematic until
            // OnGameStart releases it.
            gameObject.AddComponent<HingeJoint2D>().connectedBody = rigid;
            rigid.isKinematic = true;
            // count is captured first because each move shrinks childCount. Index 0 is always
            // taken, since every reparent removes the current first child, so after count passes
            // all original children sit under ElementRoot.
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform element = transform.GetChild(0);
                // worldPositionStays true keeps each child's world pose under the new root.
                element.SetParent(elementRoot, true);

                // Child bodies are folded into ElementRoot's mass and destroyed, so the group
                // moves as one body; for example, two children of mass 1 give 2.001.
                Rigidbody2D value2d = element.GetComponent<Rigidbody2D>();
                if (value2d != null)
                {
                    rigid.mass += value2d.mass;
                    Destroy(value2d);
                }

                // Each moved child is expected to carry an ElementComponent, as the create
                // coroutines add one.
                ElementComponent component = element.GetComponent<ElementComponent>();
                switch (component.ComponentType)
                {
                    case ElementComponentType.FlatBlock:
                    case ElementComponentType.LinearBlock:
                        // For flat and linear blocks, a matching BoxCollider2D is added on
                        // ElementRoot. The child's own box collider is removed after its material
                        // is copied, so block collisions happen on the root body.
                        BoxCollider2D wood = elementRoot.gameObject.AddComponent<BoxCollider2D>();
                        BoxCollider2D origin = element.GetComponent<BoxCollider2D>();

                        Vector2 size = component.GetColliderSize();
                        Vector2 center = component.GetColliderOffset();

                        // Width and height are swapped when the child is rotated closer to
                        // vertical. A z angle of 30° gives 0.866 > 0.707 and keeps the size, while
                        // 90° gives 0, so (4,1) becomes (1,4).
                        bool isXAxle = Mathf.Abs(Mathf.Cos(Mathf.Deg2Rad * element.localEulerAngles.z)) > XAxleAngle;
                        if (isXAxle)
                        {
                            wood.size = size;
                        }
                        else
                        {
                            wood.size = new Vector2(size.y, size.x);
                        }
                        // The offset is used exactly as GetColliderOffset returns it.
                        wood.offset = center;
                        wood.sharedMaterial = origin.sharedMaterial;
                        Destroy(origin);
                        break;
                }
            }
            // With worldPositionStays false and the local position then zeroed, ElementRoot ends
            // up centred on this object, where the hinge is.
            elementRoot.SetParent(transform, false);
            elementRoot.localPosition = Vector3.zero;
            elementRoot.gameObject.AddComponent<FixPosition>();
            BattleController.Instance.NotifyAxleSystemCreate();
        }

        /// <summary>
        /// ElementCreatedEvent may already be removed by OnElementCreated; removing a handler that
        /// is not attached leaves a C# event unchanged.
        /// </summary>
        void OnDestroy()
        {
            BattleController.Instance.ElementCreatedEvent -= OnElementCreated;
            BattleController.Instance.GameStartEvent -= OnGameStart;
        }
    }
}
