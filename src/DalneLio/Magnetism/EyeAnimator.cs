/*
 * Keeps a Spine eye playing random idle animations one after another until it dies. Each completed
 * animation triggers a new random pick from NormalAnimationNames, so that array must be non-empty.
 * PlayDie sets hasDied, which stops the chaining, and plays the die animation once. Setting
 * HasDied before Start skips the first idle pick.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace DalneLio.Magnetism
{
    public class EyeAnimator : MonoBehaviour
    {
        public SkeletonAnimation EyeAnim;
        public string[] NormalAnimationNames;
        public string DieAnimationName;

        private bool hasDied = false;

        public bool HasDied
        {
            get { return hasDied; }
            set { hasDied = value; }
        }

        void Start()
        {
            EyeAnim.state.Complete += OnAnimationComplete;
            if (!hasDied)
            {
                EyeAnim.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }
        }

        private void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            if (!hasDied)
            {
                EyeAnim.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }
        }

        /// <summary>
        /// Restarts a random idle animation on demand; does nothing after death.
        /// </summary>
        public void PlayLive()
        {
            if (!hasDied)
            {
                EyeAnim.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }
        }

        public void PlayDie()
        {
            hasDied = true;
            EyeAnim.state.SetAnimation(0, DieAnimationName, false);
        }

        void OnDestroy()
        {
            EyeAnim.state.Complete -= OnAnimationComplete;
        }
    }
}
