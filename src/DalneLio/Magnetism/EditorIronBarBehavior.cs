/*
 * Editor handle for an iron bar that stretches only along its local x axis. The loaded length
 * becomes scale.x in Start. Saving reads it back rounded to two decimals, together with the magnet
 * radius and rate, which are passed through unrounded.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorIronBarBehavior : EditorCommonDataBehavior
    {
        public float 响应磁力半径 = -1;
        public float 磁感应系数 = -1;
        [HideInInspector]
        public float scale = 1;

        public override void Start()
        {
            base.Start();
            if (!IsInit)
            {
                return;
            }
            // y and z stay at 1, so only the bar's length changes with the saved value.
            this.transform.localScale = new Vector3(scale, 1, 1);
        }

        public override IElementComponent GetComponentData()
        {
            return new IronBarData()
            {
                CommonData = GetComponentCommonData(),
                Length = GetCorrectFloat(this.transform.localScale.x, 2),
                RespondRadius = 响应磁力半径,
                MagnetismRate = 磁感应系数
            };
        }

        public override void InitComponentData(IElementComponent idata)
        {
            base.InitComponentData(idata);
            IronBarData data = (IronBarData)idata;
            响应磁力半径 = data.RespondRadius;
            磁感应系数 = data.MagnetismRate;
            scale = data.Length;
        }
    }
}
