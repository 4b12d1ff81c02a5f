/*
 * Base for editor handles of level pieces: it holds position, rotation, mirroring, sorting order,
 * physics settings and a linear or circular movement path, and converts them to and from
 * ComponentCommonData. InitTypeData and InitComponentData fill the fields from a model and from
 * saved data. Start, which runs in edit mode too, then applies them to the transform, while
 * hand-placed objects keep their scene values. Subclasses wrap GetComponentCommonData in their own
 * data when saving, and gizmos draw the movement path relative to the parent.
 */
using System;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorCommonDataBehavior : MonoBehaviour
    {
        //位置 是父节点的相对坐标
        [HideInInspector]
        public Vector2 LocalPosition;
        [HideInInspector]
        public float LocalRotation;
        public bool 是否镜像翻转 = false;
        public EditorComponentPhysicType 组件物理类型;
        /// <summary>
        /// 运动设置
        /// </summary>
        public EditorMovementType 运动类型;
        public Vector2 运动的起点;
        public Vector2 运动的终点;
        public float 线性运动速度;
        public EditorMovementLoopType 线性循环类型;

        public Vector2 环绕点;
        public float 线圈运动速度;
        public bool 是否是顺时针运动;
        public EditorMovementLoopType 线圈循环类型;

        /// <summary>
        /// 材质设置 天材质
        /// </summary>
        public float 设置质量 = -1;
        public float 摩擦力 = -1;

        /// <summary>
        /// Set only by InitComponentData; while false, Start leaves the transform as it was placed
        /// in the scene.
        /// </summary>
        protected bool IsInit = false;
        private Transform ParentTransform;
        /// <summary>
        /// Last mirror state written to the transform. CheckRotation compares against it so that it
        /// rewrites the rotation only when the toggle changes, even though Update calls it every
        /// frame in edit mode.
        /// </summary>
        private bool IsMirrored = false;

        public virtual void Start()
        {
            ParentTransform = this.transform.parent;
            if (!IsInit)
            {
                return;
            }
            CheckRotation();
            this.transform.localPosition = LocalPosition;
            Quaternion q = this.transform.localRotation;
            // The saved rotation is added to the object's current z angle rather than replacing
            // it: at z 10 with a saved 30, the result is 40.
            q.eulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z + LocalRotation);
            this.transform.localRotation = q;
            // Saved data holds the circle centre in world space. Subtracting the parent's world
            // position turns it into the parent-relative offset that the gizmo and
            // GetComponentCommonData add back. With the parent at (2,1), a saved centre of (5,3)
            // becomes (3,2).
            环绕点 = new Vector3(环绕点.x - ParentTransform.position.x,环绕点.y - ParentTransform.position.y,0);
        }

        void CheckRotation()
        {
            if (IsMirrored == 是否镜像翻转)
            {
                return;
            }
            // Mirroring is a 180 degree turn around the local y axis; unmirrored sets it back to
            // 0.
            int rotation = 是否镜像翻转 ? 180 : 0;
            Quaternion q = this.transform.localRotation;
            q.eulerAngles = new Vector3(this.transform.localEulerAngles.x, rotation, this.transform.localEulerAngles.z);
            this.transform.localRotation = q;
            IsMirrored = 是否镜像翻转;
        }

        void Update()
        {
            CheckRotation();
        }

        public virtual IElementComponent GetComponentData()
        {
            return null;
        }

        public virtual void InitTypeData(EditorComponentModel model)
        {
            if (model.PhysicType != null)
            {
                // The model's physics type is cast through ComponentPhysicType, so these enums
                // must share numeric values. Without a physics type, the piece falls back to a
                // static or uniformly moving object.
                组件物理类型 = (EditorComponentPhysicType)(ComponentPhysicType)model.PhysicType;
            }
            else
            {
                组件物理类型 = EditorComponentPhysicType.静止或匀速运动物体;
            }
        }

        public virtual void InitComponentData(IElementComponent idata)
        {
            IsInit = true;
            ComponentCommonData cd = idata.CommonData;
            LocalPosition = cd.LocalPosition;
            LocalRotation = cd.LocalRotation;

            是否镜像翻转 = cd.IsMirrorRotate;
            if (idata.ComponentType == ElementComponentType.Hero)
            {
                // Hero pieces keep their sprite on a child named Hero, so the sorting order is
                // written there. Every other piece needs a SpriteRenderer on itself.
                SpriteRenderer sr = this.transform.FindChild("Hero").GetComponent<SpriteRenderer>();
                sr.sortingOrder = cd.OrderInLayer;
            }
            else
            {
                SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
                sr.sortingOrder = cd.OrderInLayer;
            }
            
            
            组件物理类型 = (EditorComponentPhysicType)cd.PhysicType;
            设置质量 = cd.Mass;
            摩擦力 = cd.Friction;
            运动类型 = (EditorMovementType)cd.MoveType;
            运动的起点 = cd.LinearData.StartPoint;
            运动的终点 = cd.LinearData.EndPoint;
            线性运动速度 = cd.LinearData.Speed;
            线性循环类型 = (EditorMovementLoopType)cd.LinearData.LoopType;

            环绕点 = cd.CircleData.FixedPoint;
            线圈运动速度 = cd.CircleData.Speed;
            是否是顺时针运动 = cd.CircleData.IsClockwise;
            线圈循环类型 = (EditorMovementLoopType)cd.CircleData.LoopType;
        }

        protected ComponentCommonData GetComponentCommonData()
        {
            ComponentCommonData cd;
            cd = new ComponentCommonData();
            // Position is rounded to two decimals with z forced to 0, and rotation to one decimal;
            // x 1.2345 is saved as 1.23.
            cd.LocalPosition = GetCorrectPosition(this.transform.localPosition);
            cd.LocalRotation = GetCorrectFloat(this.transform.localEulerAngles.z, 1);
            cd.IsMirrorRotate = 是否镜像翻转;
            cd.PhysicType = (ComponentPhysicType)组件物理类型;
            // Sorting order comes from the object's own sprite or, if it has none, from the first
            // SpriteRenderer in its children, which matches the child layout used by section
            // pieces.
            SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
            if(sr != null)
            {
                cd.OrderInLayer = sr.sortingOrder;
            }
            else
            {
                cd.OrderInLayer = this.GetComponentInChildren<SpriteRenderer>().sortingOrder;
            }

            // Mass is saved only for gravity and physic bodies, and friction for those plus
            // collidable ones. Other physics types leave both fields as ComponentCommonData
            // initialises them.
            if (cd.PhysicType == ComponentPhysicType.UseGravity || cd.PhysicType == ComponentPhysicType.Physic)
            {
                cd.Mass = 设置质量;
            }
            if (cd.PhysicType == ComponentPhysicType.UseGravity || cd.PhysicType == ComponentPhysicType.Physic || cd.PhysicType == ComponentPhysicType.Collidable)
            {
                cd.Friction = 摩擦力;
            }

            cd.MoveType = (MovementType)运动类型;
            // Only the path matching the movement type is saved. The linear points are stored as
            // parent-relative offsets as typed, while the circle centre is turned back into world
            // space.
            if (cd.MoveType == MovementType.Linear)
            {
                cd.LinearData = new LinearMovementData()
                {
                    StartPoint = 运动的起点,
                    EndPoint = 运动的终点,
                    Speed = 线性运动速度,
                    LoopType = (MovementLoopType)线性循环类型
                };
            }
            else if (cd.MoveType == MovementType.Circle)
            {
                cd.CircleData = new CircleMovementData()
                {
                    FixedPoint = ParentTransform.position +  new Vector3(环绕点.x,环绕点.y,0),
                    Speed = 线圈运动速度,
                    IsClockwise = 是否是顺时针运动,
                    LoopType = (MovementLoopType)线圈循环类型
                };
            }
            return cd;
        }

        void OnDrawGizmos()
        {
            if(ParentTransform == null)
            {
                ParentTransform = this.transform.parent;
            }

            // In the editor, the path is drawn as a red line between the linear points or as a
            // small red sphere at the circle centre, both offset from the parent.
            if(运动类型 == EditorMovementType.线性)
            {
                //运动轨迹
                Gizmos.color = Color.red;
                Gizmos.DrawLine(ParentTransform.position + new Vector3(运动的起点.x,运动的起点.y,0), ParentTransform.position + new Vector3(运动的终点.x,运动的终点.y,0));
            }
            else if(运动类型 == EditorMovementType.绕圈)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(ParentTransform.position + new Vector3(环绕点.x,环绕点.y,0), 0.1f);
            }
        }

        public static Vector3 GetCorrectPosition(Vector3 vec)
        {
            return new Vector3(GetCorrectFloat(vec.x,2),GetCorrectFloat(vec.y,2),0);
        }

        /// <summary>
        /// Rounds by scaling by 10 to the power degree, converting to an integer and dividing back:
        /// 2.346 with degree 2 gives 234.6, then 235, then 2.35. Convert.ToInt32 rounds exact
        /// halves to even and throws if the scaled value is outside the int range.
        /// </summary>
        public static float GetCorrectFloat(float rf, int degree )
        {
            int max = 1;
            for (int i = 0; i < degree; i++)
            {
                max *= 10;
            }
            int ri = Convert.ToInt32(rf * max);
            return ((float)ri) / max;
        }
    }
}
