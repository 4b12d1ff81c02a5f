/*
 * Editor handle for a rectangular block whose width and height are the object's x and y scale.
 * Loaded sizes are stored and then applied in Start after the base placement. Saving reads them
 * back rounded to two decimals along with the block type.
 */
using System;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorFlatBlockBehavior : EditorCommonDataBehavior
    {
        public FlatBlockType 障碍类型;
        [HideInInspector]
        public float scalex = 1;
        [HideInInspector]
        public float scaley = 1;

        public override void Start()
        {
            base.Start();
            if (!IsInit)
            {
                return;
            }
            this.transform.localScale = new Vector3(scalex, scaley, 1);
        }

        public override IElementComponent GetComponentData()
        {
            return new FlatBlockData()
            {
                CommonData = GetComponentCommonData(),
                Width = GetCorrectFloat(this.transform.localScale.x, 2),
                Height = GetCorrectFloat(this.transform.localScale.y, 2),
                FlatType = 障碍类型
            };
        }
        public override void InitTypeData(EditorComponentModel model)
        {
            base.InitTypeData(model);
            // The model supplies the first block type; InitComponentData later replaces it with
            // the saved one.
            障碍类型 = (FlatBlockType)Convert.ToInt32(model.FlatBlockType);
        }

        public override void InitComponentData(IElementComponent idata)
        {
            base.InitComponentData(idata);
            FlatBlockData data = (FlatBlockData)idata;
            障碍类型 = data.FlatType;
            
            // The sizes are only kept here and reach the transform when Start runs, so a block
            // loaded as 2 by 0.5 is stretched to that scale there.
            scalex = data.Width;
            scaley = data.Height;
        }
    }
}
