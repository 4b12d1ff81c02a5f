/*
 * Keeps an axle's rigidbody from rotating until the player first touches during play. Start
 * freezes rotation. The EasyTouch touch-start handler is subscribed only while the component is
 * enabled, and it unfreezes the axle once BattleController reports play. ResetAxle can be called
 * again to refreeze it.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class SpecialSection10000AxleFix : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody2D axleRigidbody;

        void Start()
        {
            ResetAxle();
        }

        void OnEnable()
        {
            EasyTouch.On_TouchStart += this.EnableAxleRigidbody;
        }

        void OnDisable()
        {
            EasyTouch.On_TouchStart -= this.EnableAxleRigidbody;
        }

        void OnDestroy()
        {
            EasyTouch.On_TouchStart -= this.EnableAxleRigidbody;
        }

        public void ResetAxle()
        {
            axleRigidbody.freezeRotation = true;
        }

        private void EnableAxleRigidbody(Gesture gesture)
        {
            // Ignores touches outside play, and touches after the axle is already free.
            if (!BattleController.Instance.IsPlaying || !axleRigidbody.freezeRotation)
            {
                return;
            }

            axleRigidbody.freezeRotation = false;
        }
    }
}
