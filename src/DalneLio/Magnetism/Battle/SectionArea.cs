/*
 * Places an area object at its data's local position. For the magnetism-effectivity type, it also
 * adds a MagnetismArea sized to the data's radius; other types are only positioned. The method
 * returns the object itself.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 区域
    /// </summary>
    public class SectionArea :MonoBehaviour
    {
        public GameObject InitArea(ISectionArea area)
        {
            transform.localPosition = area.AreaCommonData.LocalPosition;
            SectionAreaType type = area.AreaType;
            switch (type)
            {
                case SectionAreaType.MagnetismEffectivity:
                    MagnetismAreaData magnetismAreaData = (MagnetismAreaData)area;
                    gameObject.AddComponent<MagnetismArea>().InitMagnetismArea(magnetismAreaData.Radius);
                    break;
            }

            return gameObject;
        }
    }
}
