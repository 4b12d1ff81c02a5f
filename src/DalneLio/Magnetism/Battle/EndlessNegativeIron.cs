/*
 * Red iron piece for endless mode. It sets up its own body, touch listener and magnetism defaults,
 * and keeps its tilt within limits. Each FixedUpdate reads the Z rotation. Once the tilt passes 30
 * degrees either way, it snaps to the limit and starts a 4-second tween back toward zero, killing
 * any tween still running. The listener added in Awake is removed in OnDestroy.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;
    using DG.Tweening;


    /// <summary>
    /// 无尽模式的红色铁管
    /// </summary>
    class EndlessNegativeIron : NegativeIron
    {
        private GameObject guidePref;
        private string guidePath = "Guide/Guide101";


        private Vector3 _rotationVec;

        private Tweener _tween;
        private float _fixDuration = 4.0f;

        /// <summary>
        /// Defaults apply only when Rate or RespondRadiusSqr is not positive; the stored radius is
        /// the finger radius squared.
        /// </summary>
        public void Awake()
        {
            selfRigidbody = this.GetComponent<Rigidbody2D>();

            SignalManager.SectionTouchSignal.AddListener(OnTouchDown);
            if (Rate <= 0)
            {
                Rate = BattleModel.Instance.DefaultPhysicConfig.RedCubeMagnetismRate;
            }
            if (RespondRadiusSqr <= 0)
            {
                RespondRadiusSqr = BattleModel.Instance.DefaultPhysicConfig.FingerMagnetismRadius * BattleModel.Instance.DefaultPhysicConfig.FingerMagnetismRadius;
            }
        }

        private void FixedUpdate()
        {
            DetectRotation();
        }

        private void DetectRotation()
        {
            _rotationVec = this.transform.localRotation.eulerAngles;

            // eulerAngles z lies in 0..360, so values above 180 mean a negative tilt. For example,
            // 40 is clamped to 30, and 300 is clamped to -30.
            if (_rotationVec.z > 30 && _rotationVec.z <= 180)
            {
                _rotationVec.z = 30;
                FixRotation();
            }
            else if(_rotationVec.z < 330 && _rotationVec.z > 180 || _rotationVec.z < -30)
            {
                _rotationVec.z = -30;
                FixRotation();
            }
        }

        private void FixRotation()
        {
            this.transform.localRotation = Quaternion.Euler(_rotationVec);
            if (_tween != null)
            {
                _tween.Kill(false);
            }
	        // Eases the rotation from the clamped angle back to zero over _fixDuration.
	        _tween=this.transform.DOLocalRotate(Vector3.zero, _fixDuration);
            // Keeping the finished tween alive means the Kill calls stay valid; OnComplete only
            // pauses it.
            _tween.SetAutoKill(false);
            _tween.OnComplete(() =>
            {
                _tween.Pause();
            });
        }


        public void OnDisable()
        {
            if (_tween != null)
            {
                _tween.Kill(false);
            }
        }

        public void OnDestroy()
        {
            if (_tween != null)
            {
                _tween.Kill(false);
            }
            SignalManager.SectionTouchSignal.RemoveListener(OnTouchDown);
        }
    }
}
