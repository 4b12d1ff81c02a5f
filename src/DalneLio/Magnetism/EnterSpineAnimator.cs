/*
 * Plays a one-shot Spine animation when the map with the matching id is entered, listening on the
 * enter-map signal from Awake until OnDestroy.
 */
using UnityEngine;
using Spine.Unity;

namespace DalneLio.Magnetism
{
    public class EnterSpineAnimator : MonoBehaviour
    {
        public SkeletonAnimation SpineAnimation;
        public string AnimationName;
        public int MapId;

        void Awake()
        {
            SignalManager.EnterMapSignal.AddListener(OnEnterMap);
        }

        void OnEnterMap(int mapId)
        {
            // Starts only if track 0 is empty, so an animation already playing there is not
            // interrupted.
            if (MapId == mapId && SpineAnimation.state.GetCurrent(0) == null)
            {
                SpineAnimation.state.SetAnimation(0, AnimationName ,false);
            }
        }

        void OnDestroy()
        {
            SignalManager.EnterMapSignal.RemoveListener(OnEnterMap);
        }
    }
}
