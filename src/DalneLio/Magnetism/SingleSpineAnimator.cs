/*
 * Plays one Spine animation when this object is tapped or PlayAnim is called, then goes back to
 * the looping animation that was on track 0 at Start. A lock blocks new plays until completion.
 * The completion handler is attached on each play and detaches itself when it runs, so it fires
 * once per play. Taps also play the click sound, while PlayAnim does not.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace DalneLio.Magnetism
{
    public class SingleSpineAnimator : MonoBehaviour
    {
        public SkeletonAnimation SpineAnimation;
        public string AnimationName;
        private bool locked = false;
        private string originAnimName;
        private bool originLoop;

        void Awake()
        {
            EasyTouch.On_SimpleTap += OnClick;
        }

        void Start()
        {
            // Captures the starting animation so it can be resumed; if nothing is playing at
            // Start, nothing is resumed later.
            var trackEntry = SpineAnimation.state.GetCurrent(0);
            if (trackEntry != null)
            {
                originAnimName = trackEntry.Animation.Name;
                originLoop = trackEntry.Loop;
            }
        }

        private void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            SpineAnimation.state.Complete -= OnAnimationComplete;
            // A starting animation that was not looping is not resumed.
            if (originAnimName != null && originLoop)
            {
                SpineAnimation.state.SetAnimation(0, originAnimName, true);
            }
            locked = false;
        }

        void OnClick(Gesture gesture)
        {
            if (gesture.pickedObject == gameObject && !locked)
            {
                locked = true;
                SpineAnimation.state.SetAnimation(0, AnimationName, false);
                SpineAnimation.state.Complete += OnAnimationComplete;
                AudioManager.Instance.PlayClickSound();
            }
        }

        internal void PlayAnim()
        {
            if (!locked)
            {
                locked = true;
                SpineAnimation.state.SetAnimation(0, AnimationName, false);
                SpineAnimation.state.Complete += OnAnimationComplete;
            }
        }

        void OnDestroy()
        {
            // Also detaches the completion handler in case a play is still running when the object
            // is destroyed.
            SpineAnimation.state.Complete -= OnAnimationComplete;
            EasyTouch.On_SimpleTap -= OnClick;
        }
    }
}
