/*
 * Editor handle for a circular magnet area whose radius is the object's uniform scale. Loaded data
 * sets the radius, and Start applies it after the base class has placed the area. Saving reads the
 * radius back from scale.x rounded to two decimals, so 1.256 becomes 1.26.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// 圆形区域
    /// </summary>
    [ExecuteInEditMode]
    public class EditorMagnetismAreaBehavior : EditorSectionAreaCommonBehavior
    {
        public float 区域半径 = 1.0f;
        public override void Start()
        {
            base.Start();
            if (!IsInit)
            {
                return;
            }
            this.transform.localScale = new Vector3(区域半径, 区域半径, 区域半径);
        }

        public override ISectionArea GetAreaData()
        {
            return new MagnetismAreaData()
            {
                AreaCommonData = GetAreaCommonData(),
                Radius = EditorCommonDataBehavior.GetCorrectFloat(this.transform.localScale.x, 2)
            };
        }

        public override void InitAreaData(ISectionArea data)
        {
            base.InitAreaData(data);
            MagnetismAreaData mdata = (MagnetismAreaData)data;
            区域半径 = mdata.Radius;
        }
    }
}
