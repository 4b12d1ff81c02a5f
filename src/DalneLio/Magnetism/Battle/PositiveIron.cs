/*
 * Pulls a blue iron body or bar toward touch points within the response radius, using the shared
 * static Rate as its target impulse. Touches arrive on the section touch signal, with one slot for
 * each finger from 0 to 4. Each finger ramps from 0 to Rate over 0.5 s through DOTween, then
 * applies a full impulse every touch frame. For a non-hero body, Start adds two child end points
 * along the collider's longer axis, so touches near either end of a long bar also count. Hero
 * bodies draw lightning for fingers 0 and 1.
 */
using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 可控正铁块
    /// 临时首先为磁力小子服务
    /// 后期如果可以参数化灵活配置，则可能会变成共用的script for 不同类型的正铁块
    /// 控制刚体
    /// </summary>
    public class PositiveIron : MonoBehaviour
    {
        #region Config
        /// <summary>
        /// 铁块类型
        /// </summary>
        public enum PositiveIronType
        {
            BlueCube,
            BlueCircle,
            IronBar
        }

        #endregion
        public PositiveIronType SelfType = default(PositiveIronType);

        /// <summary>
        /// Squared radius as last set by Awake or InitPositiveIron; it can only be written inside
        /// this class.
        /// </summary>
        public static float RespondRadiusSqrOrigin { get; private set; }

        public static float Rate;

        public static float RespondRadiusSqr;

        private Rigidbody2D selfRigidbody;

        private LightningScript _lightning;
        public LightningScript Lightning { get { return _lightning; } set { _lightning = value; } }

        /// <summary>
        /// Size of fingerGroupS; gestures with a finger index of 5 or more are ignored.
        /// </summary>
        private int fingerSupportNum = 5;

        /// <summary>
        /// 转折点tratio :1:9
        /// </summary>
        private float toFullForceDuration = 0.5f;

        #region 临时存储手指对应动作

        /// <summary>
        /// Ramp state for one finger. Because this is a struct, every change is written through
        /// fingerGroupS[index].
        /// </summary>
        internal struct FingerGroup
        {
            internal int fingerIndex;
            internal bool isFullForce;
            internal float currentForce;
            internal Tweener tweener;
            internal Vector2 direction;
        }

        internal FingerGroup[] fingerGroupS;

        #endregion

        private Vector2 direction = new Vector2();

        private bool _isHero = false;

        /// <summary>
        /// 针对大铁棒特殊处理
        /// 铁块(最左边和最右边两个点)的位置
        /// </summary>
        private Transform leftPoint;
        private Transform rightPoint;

        private void Awake()
        {
            selfRigidbody = GetComponent<Rigidbody2D>();
            fingerGroupS = new FingerGroup[fingerSupportNum];
            for (int i = 0; i < fingerGroupS.Length; i++)
            {
                fingerGroupS[i].fingerIndex = i;
                ResetFingerGroup(i);
            }

            SignalManager.SectionTouchSignal.AddListener(OnTouchDown);
            EasyTouch.On_TouchUp += OnTouchUp;

            if (BattleController.Instance.IsSpecialSection)
            {
                // Filled only while unset, so one value is shared by all positive irons: the type
                // of the first instance to wake, unless Init set it earlier.
                if (Rate <= 0)
                {
                    switch (SelfType)
                    {
                        case PositiveIronType.BlueCube:
                            Rate = BattleModel.Instance.DefaultPhysicConfig.BlueCubeMagnetismRate;
                            break;
                        case PositiveIronType.BlueCircle:
                            Rate = BattleModel.Instance.DefaultPhysicConfig.BlueCircleMagnetismRate;
                            break;
                        case PositiveIronType.IronBar:
                            Rate = BattleModel.Instance.DefaultPhysicConfig.IronMagnetismRate;
                            break;
                    }
                }
                if (RespondRadiusSqr <= 0)
                {
                    RespondRadiusSqr = BattleModel.Instance.DefaultPhysicConfig.FingerMagnetismRadius * BattleModel.Instance.DefaultPhysicConfig.FingerMagnetismRadius;
                    RespondRadiusSqrOrigin = RespondRadiusSqr;
                }

            }
        }


        private void Start()
        {
            if (gameObject.GetComponent<SectionHero>() != null)
            {
                _isHero = true;
            }
            // This must run after _isHero is set above, because heroes skip the end points.
            FixIronBarRespondRadius();
        }
        #region 针对长条形铁块的特殊处理：铁块长度不同，磁力响应半径不同
        private void FixIronBarRespondRadius()
        {
            // For heroes, leftPoint and rightPoint stay null, so OnTouchDown measures only the
            // distance to the centre.
            if (_isHero)
            {
                //hero 本身长度和大小就为1，设置这些显得多余 too young too simple
                return;
            }
            leftPoint = new GameObject("LeftPoint").transform;
            rightPoint = new GameObject("RightPoint").transform;
            leftPoint.SetParent(transform);
            rightPoint.SetParent(transform);
            leftPoint.localPosition = Vector3.zero;
            rightPoint.localPosition = Vector3.zero;
            BoxCollider2D collider =transform.GetComponent<BoxCollider2D>();
            // With a collider size of (4, 0.5), the extents are (2, 0.25) and the axis is right,
            // so the points sit at local x -2 and +2. As children, they follow the bar's rotation
            // and scale.
            Vector3 extents = collider.size / 2;
            Vector3 direction = extents.x > extents.y ? Vector2.right : Vector2.up;
            float largerExtents = extents.x > extents.y ? extents.x : extents.y;

            leftPoint.localPosition -= direction * largerExtents;
            rightPoint.localPosition += direction * largerExtents;
        }

        #endregion

        /// <summary>
        /// 初始化铁块；区分不同铁块的关键（因为磁力小子和磁力arc放同一个场景，需要区分来设置不同铁块参数）
        /// </summary>
        /// <param name="magnetismRate"></param>
        /// <param name="magnetismRespondRadius"></param>
        public void InitPositiveIron(float magnetismRate, float magnetismRespondRadius)
        {
            // Overwrites the shared static values, so every positive iron uses them from now on.
            Rate = magnetismRate;
            RespondRadiusSqr = magnetismRespondRadius * magnetismRespondRadius;
            RespondRadiusSqrOrigin = RespondRadiusSqr;
        }

        #region Reset
        private void ResetFingerGroup(int index)
        {
            if (index > fingerSupportNum - 1)
            {
                return;
            }

            // Unlike the negative iron, every slot always returns to ramp mode; no section starts
            // at full force.
            fingerGroupS[index].isFullForce = false;
            fingerGroupS[index].currentForce = 0;

            if (fingerGroupS[index].tweener != null)
            {
                fingerGroupS[index].tweener.Kill();
            }
        }
        #endregion
        #region 手指事件处理函数

        /// <summary>
        /// 处理触屏事件，向手指施加作用力
        /// </summary>
        /// <param name="touchPosition"></param>
        private void OnTouchDown(Vector3 touchPosition, Gesture gesture)
        {
            if (gesture.fingerIndex > fingerSupportNum - 1)
            {
                return;
            }

            // The vector points from the body to the touch, so the impulse pulls the body toward
            // the finger.
            direction = (Vector2)(touchPosition - this.transform.position);
            float sqrMagnitude = direction.sqrMagnitude;
            float sqrMagnitudeLeft, sqrMagnitudeRight;
            // Without end points, RespondRadiusSqr is used in their place. The strict comparison
            // below then fails for them, and only the centre distance decides.
            if (leftPoint == null || rightPoint == null)
            {
                sqrMagnitudeLeft = RespondRadiusSqr;
                sqrMagnitudeRight = RespondRadiusSqr;
            }
            else
            {
                sqrMagnitudeLeft = (touchPosition - leftPoint.position).sqrMagnitude;
                sqrMagnitudeRight = (touchPosition - rightPoint.position).sqrMagnitude;
            }

            // With end points at ±2 and a radius of 1, a touch 0.5 past the right end is 2.5 from
            // the centre and still counts. The pull still runs along the centre-to-touch
            // direction.
            if (sqrMagnitude < RespondRadiusSqr || sqrMagnitudeLeft < RespondRadiusSqr || sqrMagnitudeRight < RespondRadiusSqr)
            {
                fingerGroupS[gesture.fingerIndex].direction = direction;
                if (fingerGroupS[gesture.fingerIndex].isFullForce)
                {
                    // The full impulse equals Rate on every in-range frame, whatever the distance.
                    selfRigidbody.AddForce(direction.normalized * Rate, ForceMode2D.Impulse);
                }
                else if (fingerGroupS[gesture.fingerIndex].currentForce == 0)
                {
                    float increaseForce = 0f;
                    // Ramps from 0 to Rate over 0.5 s. Each step adds an impulse of the current
                    // value in the stored direction and records currentForce.
                    fingerGroupS[gesture.fingerIndex].tweener = DOTween.To(() => { return increaseForce; },
                            (float x) =>
                            {
                                increaseForce = x;
                                selfRigidbody.AddForce(fingerGroupS[gesture.fingerIndex].direction.normalized * increaseForce, ForceMode2D.Impulse);
                                fingerGroupS[gesture.fingerIndex].currentForce = increaseForce;
                            }, Rate, toFullForceDuration);
                }
                else
                {
                    // Switches to full force once the ramp reaches half of Rate, or the tween has
                    // stopped: with Rate 4, the switch comes at 2.
                    if (fingerGroupS[gesture.fingerIndex].currentForce >= Rate / 2 ||
                        (fingerGroupS[gesture.fingerIndex].currentForce < Rate / 2 &&
                         !fingerGroupS[gesture.fingerIndex].tweener.IsPlaying()))
                    {
                        fingerGroupS[gesture.fingerIndex].isFullForce = true;
                        fingerGroupS[gesture.fingerIndex].tweener.Pause();
                    }
                }

                // Below a squared distance of 0.2, about 0.447 units, the spin is zeroed on every
                // touch frame.
                if (sqrMagnitude < 0.2f)
                {
                    //临时解决bug：黄色铁块距离磁场太近，一拖拽就转圈圈，不知道为什么???
                    //猜测是很近的距离导致引擎中的力转变成了角速度...力的公式变成了求角速度的定积分
                    //就是怼劲。。。F=1/R
                    selfRigidbody.angularVelocity = 0;
                }

                //射线处理
                if (_isHero && gesture.fingerIndex < 2)
                {
                    LightningScript lightning = null;
                    if (!LightningsController.Instance.IsInited)
                    {
                        return;
                    }
                    // Creates the lightning for this finger the first time it touches within
                    // range.
                    if (!LightningsController.Instance.HeroSLightningS[gameObject].ContainsKey(gesture.fingerIndex))
                    {
                        LightningsController.Instance.SpawnAGroupLightning(gesture);
                    }
                    lightning = LightningsController.Instance.HeroSLightningS[gameObject][gesture.fingerIndex];
                    if (lightning != null)
                    {
                        if (!lightning.IsShowed())
                        {
                            lightning.Show();
                        }
                        // Stretches the lightning between the touch point and the body's centre.
                        lightning.SetVertexNewPos(touchPosition, this.transform.position);
                    }
                }
            }
            else
            {
                // Out of range, the slot is fully reset: force zero and tween killed, so coming
                // back in range starts a fresh ramp.
                ResetFingerGroup(gesture.fingerIndex);
                if (_isHero && gesture.fingerIndex < 2)
                {
                    //射线处理
                    if (LightningsController.Instance.IsInited && LightningsController.Instance.HeroSLightningS[gameObject].ContainsKey(gesture.fingerIndex))
                    {
                        LightningScript lightning = LightningsController.Instance.HeroSLightningS[gameObject][gesture.fingerIndex];
                        if (lightning.IsShowed())
                        {
                            lightning.Hide(null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 触屏事件结束后处理
        /// </summary>
        /// <param name="gesture"></param>
        private void OnTouchUp(Gesture gesture)
        {
            // Lifting a finger clears its slot, so the next touch ramps from zero.
            ResetFingerGroup(gesture.fingerIndex);
        }

        #endregion

        private void OnDestroy()
        {
            SignalManager.SectionTouchSignal.RemoveListener(OnTouchDown);
            EasyTouch.On_TouchUp -= OnTouchUp;
            // Running tweens are killed because their setters keep pushing this body's rigidbody.
            for (int i = 0; i < fingerGroupS.Length; i++)
            {
                if (fingerGroupS[i].tweener != null)
                {
                    fingerGroupS[i].tweener.Kill();
                }
            }
        }
    }
}
