/*
 * Moves a pooled obstacle from a right-side spawn point toward endPoint with a DOTween sequence,
 * and hands it back to EndlessBattleController once it passes. Reset must run each time the
 * obstacle is reused. It sets a scale from the controller's ObstacleScale, a rotation and spawn
 * height by type, then rebuilds the move sequence with a duration of _moveAdapter divided by
 * NowSpeed. CanSpawnNext lets a spawner check whether a hero-sized gap has opened behind this
 * obstacle. StopMove and ContinueMove pause and resume the sequence.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;
    using DG.Tweening;
    using System;

    public class EndlessBattleObstacle : MonoBehaviour
    {
        #region 静态数据
        /// <summary>
        /// Awake looks the hero up by this name with GameObject.Find, so the hero must already
        /// exist under it.
        /// </summary>
        private const string heroName = "EndlessHero(Clone)";

        /// <summary>
        /// Multiplier on the hero's renderer size, used for spawn gaps and the upper spawn limit.
        /// </summary>
        private const float _heroSizeFix = 1.3f;
        #endregion

        #region private
        /// <summary>
        /// Spawn x and lower y bound in local space; its negated y also gives the upper bound.
        /// </summary>
        private Vector3 _rightBottomPos = new Vector3(7f, -3.4f, 0);
        /// <summary>
        /// Duration numerator for the move and spin; at NowSpeed 2 each lasts 5 seconds.
        /// </summary>
        private float _moveAdapter = 10;
        private float _speedByTimer = 0;
        private Renderer _renderObstacle;
        private Sequence _sequence;
        private Renderer _renderHero;
        #endregion
        #region public
        public float moveSpeed = 1;
        public Vector3 statrPoint;
        public Vector3 endPoint;
        public Vector3 statrScale;
        public Vector3 endScale;
        public OBSTACLE_TYPE obstaleType;
        #endregion

        private void Awake()
        {
            _renderObstacle = this.gameObject.GetComponent<Renderer>();
            _renderHero = GameObject.Find(heroName).GetComponent<Renderer>();

        }


        /// <summary>
        /// Order matters: scale is set first, so the renderer bounds used by ResetPosition match
        /// the new size.
        /// </summary>
        virtual public void Reset()
        {
            _speedByTimer = 0;
            ResetScale();
            ResetRotation();
            ResetPosition();
            ResetMoveAndRotate();
        }


        /// <summary>
        /// True once the space right of this obstacle exceeds 1.3 hero widths. At x 3, obstacle
        /// width 1 and hero width 2, the gap is 7 - 4 = 3, which exceeds 2.6, so it returns true.
        /// </summary>
        public bool CanSpawnNext()
        {

            if ((_rightBottomPos.x - (this.transform.localPosition.x + _renderObstacle.bounds.size.x)) > _renderHero.bounds.size.x * _heroSizeFix)
                return true;
            else return false;

        }

        /// <summary>
        /// Assumes Reset has already built _sequence.
        /// </summary>
        public void StopMove()
        {
            _sequence.Pause();
        }

        public void ContinueMove()
        {
            _sequence.Play();
        }

        #region Reset
        private void ResetRotation()
        {
            switch (obstaleType)
            {
                case OBSTACLE_TYPE.SATELLITE:
                    // Rotate adds to the current rotation rather than replacing it.
                    this.transform.Rotate(0, 0, UnityEngine.Random.Range(0, 360));
                    break;
                case OBSTACLE_TYPE.NORMAL:
                case OBSTACLE_TYPE.COMET:
                case OBSTACLE_TYPE.BLACKHOLE:
                    this.transform.localRotation = Quaternion.identity;
                    break;
            }
        }
        private void ResetPosition()
        {
            switch (obstaleType)
            {
                case OBSTACLE_TYPE.NORMAL:
                    // The integer overload excludes its upper bound, so this yields 0 or 1.
                    int y_sign = UnityEngine.Random.Range(0, 2);
                    float sign = y_sign == 0 ? -1 : 1;
                    float SpriteHeight = _renderObstacle.bounds.size.y;
                    // For a height of 1.2 the range is -3.2 to -2.8. A sign of -1 flips it to 2.8
                    // to 3.2, placing the obstacle at the top edge instead.
                    float y = sign * UnityEngine.Random.Range((_rightBottomPos.y + SpriteHeight / 2f) - SpriteHeight / 3f, _rightBottomPos.y + SpriteHeight / 2f);
                    this.transform.localPosition = new Vector3(
                        _rightBottomPos.x,
                        y,
                        _rightBottomPos.z
                    );
                    break;
                case OBSTACLE_TYPE.COMET:
                case OBSTACLE_TYPE.SATELLITE:
                case OBSTACLE_TYPE.BLACKHOLE:
                    // The upper limit leaves room for a scaled hero below the top edge, which is
                    // the negated bottom y.
                    float maxY = -1 * _rightBottomPos.y - _renderHero.bounds.size.y * _heroSizeFix;
                    float spriteRadius = _renderObstacle.bounds.size.y;
                    // The lower limit is the bottom edge plus the obstacle's height plus one unit.
                    float yy = UnityEngine.Random.Range(_rightBottomPos.y + spriteRadius + 1, maxY);
                    this.transform.localPosition = new Vector3(
                        _rightBottomPos.x,
                        yy,
                        _rightBottomPos.z
                    );
                    break;
            }
        }
        private void ResetScale()
        {
            // Vector3.Lerp clamps ObstacleScale to 0..1.
            this.transform.localScale = Vector3.Lerp(statrScale, endScale, EndlessBattleController.Instance.ObstacleScale);
        }
        private void ResetMoveAndRotate()
        {

            // Kill(false) stops the old tweens without snapping them to their end values.
            if (_sequence != null)
                _sequence.Kill(false);

            _sequence = DOTween.Sequence();
            // Targets one unit beyond endPoint.x, so Update's recycle test passes before the tween
            // ends.
            _sequence.Append(this.transform.DOLocalMoveX((endPoint.x - 1), _moveAdapter / EndlessBattleController.Instance.NowSpeed));
            switch (obstaleType)
            {
                case OBSTACLE_TYPE.NORMAL:
                    float m_angle = UnityEngine.Random.Range(-30f, 30f);
                    // Inserting at time 0 runs the spin alongside the move for the same duration.
                    _sequence.Insert(0, this.transform.DOLocalRotate(new Vector3(0, 0, m_angle), _moveAdapter / EndlessBattleController.Instance.NowSpeed));
                    break;
                case OBSTACLE_TYPE.COMET:
                    //no-rotation
                    break;
                case OBSTACLE_TYPE.SATELLITE:
                    float s_angle = UnityEngine.Random.Range(-360f, 360f);
                    _sequence.Insert(0, this.transform.DOLocalRotate(new Vector3(0, 0, s_angle), _moveAdapter / EndlessBattleController.Instance.NowSpeed));
                    break;
                case OBSTACLE_TYPE.BLACKHOLE:
                    //no-rotation
                    break;
                default:
                    //no-rotation
                    break;
            }
        }

        #endregion

        #region 生命周期及切换


        private void Update()
        {
            if (!EndlessBattleController.Instance.IsPlay)
                return;
            if (Time.frameCount % 5 == 0)
            {
                // Recycles once the obstacle reaches endPoint.x, checked every fifth frame while
                // the game is playing.
                if (this.transform.localPosition.x - (endPoint.x) <= 0)
                {
                    EndlessBattleController.Instance.RecycleObstacle(this.gameObject);
                }
            }

        }
        /// <summary>
        /// Kills the sequence when the obstacle is disabled; Reset creates a new one.
        /// </summary>
        private void OnDisable()
        {
            if (_sequence != null) { _sequence.Kill(false); }
        }
        private void OnDestroy()
        {
            if (_sequence != null)
            { _sequence.Kill(false); }
        }
        #endregion
        #region 类型
        public enum OBSTACLE_TYPE
        {
            NORMAL = 0,
            COMET = 1,
            SATELLITE = 2,
            BLACKHOLE = 3
        }
        #endregion
    }
}
