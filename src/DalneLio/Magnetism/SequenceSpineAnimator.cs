/*
 * Steps through a list of Spine animations, one per tap on this object, wrapping back to the first
 * after the last. A tap plays the next animation on track 0 and sets a lock. Taps are ignored
 * until any animation on the state completes, which clears the lock.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace DalneLio.Magnetism
{
    public class SequenceSpineAnimator : MonoBehaviour
    {
        public SkeletonAnimation SpineAnimation;
        public string[] AnimationNames;
        private bool locked = false;
        private int index = 0;

        void Awake()
        {
            EasyTouch.On_SimpleTap += OnClick;
        }

        void Start()
        {
            SpineAnimation.state.Complete += OnAnimationComplete;
        }

        private void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            locked = false;
        }

        void OnClick(Gesture gesture)
        {
            if (gesture.pickedObject == gameObject && !locked)
            {
                locked = true;
                SpineAnimation.state.SetAnimation(0, AnimationNames[index], false);
                // With three names, taps play indices 0, 1, 2, then 0 again.
                index++;
                if (index >= AnimationNames.Length)
                {
                    index = 0;
                }
            }
        }

        void OnDestroy()
        {
            SpineAnimation.state.Complete -= OnAnimationComplete;
            // Both handlers are detached, so neither the static tap event nor the Spine state
            // keeps calling into a destroyed object.
            EasyTouch.On_SimpleTap -= OnClick;
        }
    }
}
