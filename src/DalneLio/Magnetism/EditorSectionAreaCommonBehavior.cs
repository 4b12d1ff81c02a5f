/*
 * Base for editor area handles. InitAreaData marks the object as loaded and stores its
 * parent-relative position, and Start then moves the object there; an object placed by hand keeps
 * its scene position. Subclasses wrap GetAreaCommonData in their own area data, while the base
 * returns null.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    [ExecuteInEditMode]
    public class EditorSectionAreaCommonBehavior : MonoBehaviour
    {
        [HideInInspector]
        public Vector3 localPos;
        protected bool IsInit = false;

        protected SectionAreaCommonData GetAreaCommonData()
        {
            return new SectionAreaCommonData()
            {
                LocalPosition = this.transform.localPosition
            };
        }

        public virtual ISectionArea GetAreaData()
        {
            return null;
        }

        public virtual void Start()
        {
            if (!IsInit)
            {
                return;
            }
            this.transform.localPosition = localPos;
        }

        public virtual void InitAreaData(ISectionArea data)
        {
            IsInit = true;
            localPos = data.AreaCommonData.LocalPosition;
        }
    }
}
