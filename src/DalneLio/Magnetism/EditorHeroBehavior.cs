/*
 * Editor handle for the player piece, adding a hero type, a uniform scale and magnet response
 * settings to the common data. The loaded scale is applied to x and y in Start. Saving reads the
 * scale from x alone, rounded to two decimals, and passes the radius and rate through unrounded,
 * including their starting -1.
 */
using System;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorHeroBehavior : EditorCommonDataBehavior
    {
        public SectionHeroType 主角类型 = SectionHeroType.RedCube;
        /// <summary>
        /// Starts at -1 and is written to the data unchanged unless it is edited in the inspector
        /// or loaded.
        /// </summary>
        public float 主角磁力相应半径 = -1;
        public float 主角磁感应系数 = -1;

        [HideInInspector]
        public float scale = 1;

        public override void Start()
        {
            base.Start();
            if (!IsInit)
            {
                return;
            }
            // z stays at 1, so only the sprite's plane is scaled.
            this.transform.localScale = new Vector3(scale, scale, 1);
        }

        public override IElementComponent GetComponentData()
        {
            return new SectionHeroData()
            {
                CommonData = GetComponentCommonData(),
                Scale = GetCorrectFloat(this.transform.localScale.x, 2),
                HeroType = 主角类型,
                RespondRadius = 主角磁力相应半径,
                MagnetismRate = 主角磁感应系数
            };
        }

        public override void InitTypeData(EditorComponentModel model)
        {
            base.InitTypeData(model);
            主角类型 = (SectionHeroType)Convert.ToInt32(model.SectionHeroType);
        }

        public override void InitComponentData(IElementComponent idata)
        {
            base.InitComponentData(idata);
            SectionHeroData data = (SectionHeroData)idata;
            // The saved hero type replaces the one InitTypeData took from the model.
            主角类型 = data.HeroType;
            主角磁力相应半径 = data.RespondRadius;
            主角磁感应系数 = data.MagnetismRate;
            scale = data.Scale;
        }

    }
}
