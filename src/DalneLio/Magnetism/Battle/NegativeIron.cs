/*
 * Pushes a red iron body away from touch points inside a response radius, with a strength of Rate
 * over the squared distance, capped at 10. Touches arrive on the section touch signal, with one
 * state slot for each finger index from 0 to 4. In the Battle scene a slot ramps its force up with
 * a DOTween tween and then switches to a full impulse each frame; in EndlessBattle the capped
 * force is applied at once. Rate and the radius are static and so shared by every negative iron.
 * For a hero, fingers 0 and 1 also show and move a lightning effect between the finger and the
 * body.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    public class NegativeIron : MonoBehaviour
    {
        #region Config
        /// <summary>
        /// 铁块类型
        /// </summary>
        public enum NegativeIronType
        {
            RedCube,
            RedCircle
        }

#endregion
        public NegativeIronType SelfType = default(NegativeIronType);

        /// <summary>
        /// Squared radius as last set by Awake or InitNegativeIron; it can only be written inside
        /// this class.
        /// </summary>
        public static float RespondRadiusSqrOrigin { get; private set; }

        /// <summary>
        /// Numerator of the force law, shared by all instances; Awake fills it from config only
        /// while it is 0 or below, and InitNegativeIron or ResetRedHeroRate overwrite it.
        /// </summary>
        public static float Rate;

        public static float RespondRadiusSqr;

        protected Rigidbody2D selfRigidbody;

        private LightningScript _lightning;
        public LightningScript Lightning { get { return _lightning;} set { _lightning = value; } }

        #region 对于可施加最大作用力的相关配置

        /// <summary>
        /// Scales full-force impulses: a capped force of 10 becomes 8.5 for each touch frame.
        /// </summary>
        public static float FullForceFixRate = 0.85f;

        /// <summary>
        /// Size of fingerGroupS; gestures with a finger index of 5 or more are ignored.
        /// </summary>
        private int fingerSupportNum = 5;

        /// <summary>
        /// Chosen for each new ramp from the band the computed force falls into.
        /// </summary>
        private float toFullForceDuration;

        /// <summary>
        /// 达到特殊手感的最大作用力需要的时间[0,T0],最大作用力0.5
        /// </summary>
        public float TimeT0 = 0.5f;

        /// <summary>
        /// 达到特殊手感的最大作用力需要的时间(T0,T1],最大作用力0.75
        /// </summary>
        public float TimeT1 = 0.75f;

        /// <summary>
        /// 达到特殊手感的最大作用力需要的时间(T1,T2],最大作用力250
        /// </summary>
        public float TimeT2 = 250f;

        /// <summary>
        /// 未达到最大作用力区间配置
        /// </summary>
        public float ForceT0 = 0.5f;

        /// <summary>
        /// Upper edge of the middle band. A force below ForceT0 ramps over TimeT0, a force in
        /// [ForceT0, ForceT1) ramps over TimeT1, and anything higher over TimeT2. With the
        /// defaults, a force of 3 ramps over 0.75 s and a force of 6 over 250 s.
        /// </summary>
        public float ForceT1 = 4.5f;

        /// <summary>
        /// 以下关卡为要求可直接施加最大作用力的关卡
        /// </summary>
        private int[] shouldFullEnergySectionS = new[]
        {
            //1.1
            205,
            //1.2
            213,214,
            //2.2
            502,507,
            //3.2
            609,612,
            //4.2
            712,
            //5.2
            808,810,813,
        };
        #endregion

        #region 临时存储手指对应动作

        /// <summary>
        /// Ramp state for one finger. Because this is a struct, every change is written through
        /// fingerGroupS[index]; a local copy would not persist.
        /// </summary>
        internal struct FingerGroup
        {
            internal int fingerIndex;
            internal bool isFullForce;
            internal float currentForce;
            internal Tweener tweener;
            internal Vector2 direction;
        }

        /// <summary>
        /// Indexed directly by the gesture's finger index.
        /// </summary>
        internal FingerGroup[] fingerGroupS;

        #endregion

        private Vector2 direction = new Vector2();

        private bool _isHero = false;

        /// <summary>
        /// Each slot is reset here, which reads the current section id. That id decides whether the
        /// slot starts in full-force mode.
        /// </summary>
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
                // Filled only while unset, so a value already given by an earlier Init stays.
                // Otherwise the type of the first negative iron to wake decides the shared rate.
                if (Rate<=0)
                {
                    switch (SelfType)
                    {
                        case NegativeIronType.RedCube:
                            Rate = BattleModel.Instance.DefaultPhysicConfig.RedCubeMagnetismRate;
                            break;
                        case NegativeIronType.RedCircle:
                            Rate = BattleModel.Instance.DefaultPhysicConfig.RedCircleMagnetismRate;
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
            // Only bodies that also carry SectionHero drive lightning effects.
            if (gameObject.GetComponent<SectionHero>() != null)
            {
                _isHero = true;
            }
        }

        /// <summary>
        /// 初始化铁块；区分不同铁块的关键（因为磁力le和arc放同一个场景，需要区分来设置不同铁块参数）
        /// </summary>
        /// <param name="magnetismRate"></param>
        /// <param name="magnetismRespondRadius"></param>
        public void InitNegativeIron(float magnetismRate, float magnetismRespondRadius)
        {
            // Overwrites the shared static values, so every negative iron uses them from now on.
            Rate = magnetismRate;
            RespondRadiusSqr = magnetismRespondRadius * magnetismRespondRadius;
            RespondRadiusSqrOrigin = RespondRadiusSqr;
        }

        /// <summary>
        /// 设置红色英雄的磁力强度
        /// </summary>
        /// <param name="rate">磁力强度</param>
        public static void ResetRedHeroRate(float rate)
        {
            Rate = rate;
        }

        #region Reset

        private void ResetFingerGroup(int index)
        {
            if (index > fingerSupportNum - 1)
            {
                return;
            }

            // In the listed sections every finger starts in full-force mode and skips the ramp; a
            // touch up restores this default.
            if (Array.Exists(shouldFullEnergySectionS,
                (int sec) => { return sec == BattleController.Instance.SectionConfig.ID; }))
            {
                fingerGroupS[index].isFullForce = true;
            }
            else
            {
                fingerGroupS[index].isFullForce = false;
            }
 
            fingerGroupS[index].currentForce = 0;

            // Kills any ramp so that it stops adding impulses after the finger is released.
            if (fingerGroupS[index].tweener != null)
            {
                fingerGroupS[index].tweener.Kill();
            }
        }

        #endregion

        #region 手指事件处理函数

        /// <summary>
        /// 处理触屏事件，向手指施加相反作用力
        /// 临时process
        /// </summary>
        /// <param name="touchPosition"></param>
        protected void OnTouchDown(Vector3 touchPosition, Gesture gesture)
        {
            if (gesture.fingerIndex > fingerSupportNum - 1)
            {
                return;
            }

            // The vector points from the touch to this body, so the impulse pushes the body away
            // from the finger.
            direction = (Vector2) (this.transform.position - touchPosition);
            float sqrMagnitude = direction.sqrMagnitude;
            if (sqrMagnitude < RespondRadiusSqr)
            {
                // With Rate 2, a distance of 0.5 (squared 0.25) gives 8, and a distance of 0.3
                // (squared 0.09) gives 22.2, capped to 10. A touch exactly on the centre caps to
                // 10, but its zero direction normalizes to zero, so no force is applied.
                float force = Rate / sqrMagnitude;
                force = force < 10 ? force : 10;

                if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
                {
                    // The direction is stored so that a running tween's setter pushes along the
                    // latest direction on each update.
                    fingerGroupS[gesture.fingerIndex].direction = direction;
                    if (fingerGroupS[gesture.fingerIndex].isFullForce)
                    {
                        // Full-force mode applies the whole scaled impulse on every touch frame
                        // that is in range.
                        selfRigidbody.AddForce(direction.normalized * force * FullForceFixRate, ForceMode2D.Impulse);
                    }
                    else if (fingerGroupS[gesture.fingerIndex].currentForce == 0)
                    {
                        //根据力度来计算到满力的时长
                        if (force < ForceT0)
                        {
                            toFullForceDuration = TimeT0;
                        }
                        else if (force < ForceT1)
                        {
                            toFullForceDuration = TimeT1;
                        }
                        else
                        {
                            toFullForceDuration = TimeT2;
                        }

                        float increaseForce = 0f;

                        // The tween drives increaseForce from 0 to this frame's force. Each step
                        // adds an impulse of the current value and records it as currentForce.
                        // Once currentForce is non-zero, later frames take the branch below.
                        fingerGroupS[gesture.fingerIndex].tweener = DOTween.To(() => { return increaseForce; },
                            (float x) =>
                            {
                                increaseForce = x;
                                selfRigidbody.AddForce(fingerGroupS[gesture.fingerIndex].direction.normalized * increaseForce, ForceMode2D.Impulse);
                                fingerGroupS[gesture.fingerIndex].currentForce = increaseForce;
                            }, force, toFullForceDuration);
                    }
                    else
                    {
                        // The condition reduces to: the ramp has reached two thirds of this
                        // frame's force, or the tween is no longer playing. For a force of 6, the
                        // switch comes at a currentForce of 4.
                        if (fingerGroupS[gesture.fingerIndex].currentForce >= force / 1.5 ||
                            (fingerGroupS[gesture.fingerIndex].currentForce < force / 1.5 &&
                             !fingerGroupS[gesture.fingerIndex].tweener.IsPlaying()))
                        {
                            fingerGroupS[gesture.fingerIndex].isFullForce = true;
                            // Pausing stops the ramp's own impulses, so from then on only the
                            // full-force branch pushes.
                            fingerGroupS[gesture.fingerIndex].tweener.Pause();
                        }
                    }
                }
                else if (GameSceneManager.Instance.CurrentScene == GameScene.EndlessBattle)
                {
                    // No ramp here: the capped force is applied in full on every touch frame.
                    selfRigidbody.AddForce(direction.normalized * force, ForceMode2D.Impulse);
                }

                //射线处理
                if (_isHero && gesture.fingerIndex < 2)
                {
                    LightningScript fx = null;
                    if (!LightningsController.Instance.IsInited)
                    {
                        return;
                    }
                    if (!LightningsController.Instance.HeroSLightningS[gameObject].ContainsKey(gesture.fingerIndex))
                    {
                        // Creates the lightning for this finger the first time it touches within
                        // range.
                        LightningsController.Instance.SpawnAGroupLightning(gesture);
                    }
                    fx = LightningsController.Instance.HeroSLightningS[gameObject][gesture.fingerIndex];
                    if (fx != null)
                    {
                        if (!fx.IsShowed())
                        {
                            fx.Show();
                        }
                        // Stretches the lightning between the touch point and the body's centre.
                        fx.SetVertexNewPos(touchPosition, this.transform.position);
                    }
                }
            }
            else
            {
                // Outside the radius, lightning is hidden and the ramp is only paused. If the
                // finger comes back in range, currentForce is non-zero and the tween is not
                // playing, so the slot switches straight to full force.
                if (_isHero && gesture.fingerIndex < 2)
                {
                    //射线处理
                    if (LightningsController.Instance.IsInited && LightningsController.Instance.HeroSLightningS[gameObject].ContainsKey(gesture.fingerIndex))
                    {
                        LightningScript fx = LightningsController.Instance.HeroSLightningS[gameObject][gesture.fingerIndex];
                        if (fx.IsShowed())
                        {
                            fx.Hide(null);
                        }
                    }
                }
                if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
                {
                    if (fingerGroupS[gesture.fingerIndex].tweener != null)
                    {
                        fingerGroupS[gesture.fingerIndex].tweener.Pause();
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
            // Lifting a finger restores the section's full-force default, zeroes the force and
            // kills the ramp, so the next touch ramps from scratch.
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
