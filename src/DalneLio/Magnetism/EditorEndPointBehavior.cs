/*
 * Editor handle for a goal piece with a colour and a stone shape. The loaded length is applied in
 * Start as scale along x for balls and asymmetric stones, and along y for sticks. Saving reads the
 * length back from the same axis, rounded to two decimals, then adds colour, shape and the common
 * data.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorEndPointBehavior : EditorCommonDataBehavior
    {
        /// <summary>
        /// 颜色
        /// </summary>
        public EditorEndPointColorType 颜色类型 = EditorEndPointColorType.红色终点;
        public EndPointStoneType 石块类型;
        [HideInInspector]
        public float scale = 1;

        GameObject TargetObject;
        [HideInInspector]
        public int mapIndex;

        /// <summary>
        /// These flags record which colour was last handled, so CreateTargetMark runs once per
        /// colour change rather than every frame. Both start false, so the first Update always
        /// calls it.
        /// </summary>
        bool IsRed;
        bool IsBlue;

        public override void Start()
        {
            base.Start();
            if (!IsInit)
            {
                return;
            }
            switch (石块类型)
            {
                // Stone types not listed fall through to the same x-axis case as balls.
                case EndPointStoneType.Ball:
                case EndPointStoneType.Unsymmetric:
                default:
                    this.transform.localScale = new Vector3(scale, 1, 1);
                    break;
                case EndPointStoneType.Stick:
                    this.transform.localScale = new Vector3(1, scale, 1);
                    break;
            }
        }

        public override IElementComponent GetComponentData()
        {
            EndPointData data = new EndPointData();
            switch (石块类型)
            {
                case EndPointStoneType.Ball:
                case EndPointStoneType.Unsymmetric:
                default:
                    // The axis read here must match the one Start scales. Otherwise a stick's
                    // length would be saved from its unstretched x scale.
                    data.Length = GetCorrectFloat(this.transform.localScale.x, 2);
                    break;
                case EndPointStoneType.Stick:
                    data.Length = GetCorrectFloat(this.transform.localScale.y, 2);
                    break;
            }
            
            data.ColorType = (EndPointColorType)颜色类型;
            data.StoneType = 石块类型;
            data.CommonData = GetComponentCommonData();
            return data;
        }

        void Update()
        {
            if (颜色类型 == EditorEndPointColorType.红色终点)
            {
                if (!IsRed)
                {
                    IsRed = true;
                    IsBlue = false;
                    CreateTargetMark();
                }
            }
            else if (颜色类型 == EditorEndPointColorType.蓝色终点)
            {
                if (!IsBlue)
                {
                    IsBlue = true;
                    IsRed = false;
                    CreateTargetMark();
                }
            }
        }

        void CreateTargetMark()
        {
        }

        public override void InitTypeData(EditorComponentModel model)
        {
            base.InitTypeData(model);
            // Stone type and map index come from the component model. The colour keeps its
            // inspector value until saved data is loaded.
            石块类型 = model.EndPointStoneType.Value;
            mapIndex = model.MapIndex;
        }

        public override void InitComponentData(IElementComponent idata)
        {
            base.InitComponentData(idata);
            EndPointData data = (EndPointData)idata;
            颜色类型 = (EditorEndPointColorType)data.ColorType;
            石块类型 = data.StoneType;
            // The length is only kept here and reaches the transform when Start runs.
            scale = data.Length;
        }
    }	
}
