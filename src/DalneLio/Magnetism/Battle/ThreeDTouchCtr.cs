/*
 * Uses touch pressure from InputManager to enlarge the magnets' response radius and fade in a
 * finger colour while a battle is playing. Enable3DTouch switches every MonoBehaviour on this
 * object, this one included, and saves the choice with ES2 so Start can restore it; when it is
 * off, LateUpdate no longer runs. RegisterIronsWhenGameStart must follow enabling, because it
 * reads the colour table that enabling builds. Awake makes the newest instance the static Instance
 * and destroys the previous instance's object.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 3D压力触控控制
    /// </summary>
    [RequireComponent(typeof(InputManager))]
    public class ThreeDTouchCtr : MonoBehaviour
    {
        public static ThreeDTouchCtr Instance = null;

        /// <summary>
        /// 使用3D触控
        /// </summary>
        public bool IsEnabled;

        const float DefaultTag = -1;
        /// <summary>
        /// 触点压力值，无触点时返回-1
        /// </summary>
        public float TouchForce
        {
            get
            {
                // Reports the strongest force among all current touches, or -1 when there are
                // none.
                if (InputManager.instance.touches.Count > 0)
                {
                    List<NativeTouch> touches = InputManager.instance.touches;
                    float force = touches[0].force;
                    for (int i = 1; i < touches.Count; i++)
                    {
                        if (touches[i].force > force)
                        {
                            force = touches[i].force;
                        }
                    }
                    return force;
                }
                else
                {
                    return DefaultTag;
                }
            }
        }

        private float _tf = 1.0f;
        /// <summary>
        /// 触碰圈缩放值
        /// </summary>
        public float TouchScale
        {
            get
            {
                // Pressures up to 1 keep scale 1; above that, force 3 gives 1 + 0.3 = 1.3.
                float scale = 1.0f;
                if (TouchForce > 1.0f)
                {
                    scale = scale + TouchForce * 0.1f;
                }  
                return scale;
            }
        }

        public Color FingerForceColor { get; private set; }

        #region Key
        private const string ISENABLEDKEY = "ISENABLEDKEY";
        #endregion

        #region life
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(Instance.gameObject);
            }
            Instance = null;
            Instance = this;

            positiveIrons = new List<PositiveIron>();
            negativeIrons = new List<NegativeIron>();
        }

        private void Start()
        {
            if (ES2.Exists(ISENABLEDKEY))
            {
                Enable3DTouch(ES2.Load<bool>(ISENABLEDKEY));
            }
            else
            {
                Enable3DTouch(false);
            }
        }

        public void Enable3DTouch(bool enabled)
        {
            MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
            for (int i = 0; i < behaviours.Length; i++)
            {
                behaviours[i].enabled = enabled;
            }

            // The colour table is built once, on the first enable.
            if (enabled && fingerColorDic == null)
            {
                InitFingerColors();
            }

            IsEnabled = enabled;
            ES2.Save(IsEnabled, ISENABLEDKEY);
        }

        private List<PositiveIron> positiveIrons;
        private List<NegativeIron> negativeIrons;
        private float sanStartSize;

        private int lastPressureLevel;
        /// <summary>
        /// 注册道具，使磁铁大小跟随手指的压力变化
        /// </summary>
        public void RegisterIronsWhenGameStart(IList<MonoBehaviour> irons)
        {
            if (!IsEnabled)
            {
                return;
            }
            positiveIrons.Clear();
            negativeIrons.Clear();
            sanStartSize = -1;

            // Throws KeyNotFoundException unless the current finger id is one of 300 to 308, the
            // keys InitFingerColors adds.
            FingerForceColor = fingerColorDic[PlayerModel.Instance.CurrentFingerFXId];
            fingerForceAlpha = FingerForceColor.a;

            for (int i = 0; i < irons.Count; i++)
            {
                MonoBehaviour item = irons[i];
                // Null entries and types other than the two iron kinds are skipped.
                if (item == null)
                {
                    continue;
                }
                if (item is PositiveIron)
                {
                    positiveIrons.Add(item as PositiveIron);
                }
                else if (item is NegativeIron)
                {
                    negativeIrons.Add(item as NegativeIron);
                }
            }
        }

        private Dictionary<int, Color> fingerColorDic;
        private void InitFingerColors()
        {
            fingerColorDic = new Dictionary<int, Color>();
            for (int i = 0; i < 9; i++)
            {
                GameObject tmp = Resources.Load("FingerRing/Ring" + i) as GameObject;
                Transform trOfSan = tmp.transform.FindChild("san");

                ParticleSystem parSys = trOfSan.GetComponent<ParticleSystem>();
                // Ring0 to Ring8 are keyed 300 to 308, matching finger ids; the colour is the
                // start colour of each prefab's san particle system.
                fingerColorDic.Add(i + 300, parSys.startColor);
            }
        }

        private void SetTouchSize()
        {
            // With no touch, the radii keep the scale last applied.
            if (TouchForce == DefaultTag)
            {
                return;
            }
            var sc = TouchScale;
            // These are static fields, so every iron of each kind shares the scaled radius.
            NegativeIron.RespondRadiusSqr = NegativeIron.RespondRadiusSqrOrigin * sc;
            PositiveIron.RespondRadiusSqr = PositiveIron.RespondRadiusSqrOrigin * sc;

            // Lerp clamps its factor to 0..1: force 1 or less gives alpha 0, 1.5 gives half, and 2
            // or more gives the chosen colour's full alpha.
            float tmp = Mathf.Lerp(0, fingerForceAlpha, TouchForce-1);
            FingerForceColor = new Color(FingerForceColor.r, FingerForceColor.g, FingerForceColor.b, tmp);
        }

        private void LateUpdate()
        {
            if (GameSceneManager.Instance.CurrentScene != GameScene.Battle)
            {
                return;
            }
            if (BattleController.Instance.IsPlaying)
            {
                SetTouchSize();
            }


        }
                
        #endregion

        #region DeadCode
        #region 作废

        private void SetFingerFXSize(Transform tr, float sanSize, float mScale, bool isNotReset = true)
        {
            Transform trOfSan = tr.FindChild("san");
            if (trOfSan != null)
            {
                ParticleSystem parSys = trOfSan.GetComponent<ParticleSystem>();
                // sanStartSize is reset to -1 by RegisterIronsWhenGameStart and caches the first
                // start size seen, the base for later scaling and resets.
                if (sanStartSize == -1)
                {
                    sanStartSize = parSys.startSize;
                }
                float sz = isNotReset ? sanStartSize * sanSize : sanStartSize;
                parSys.startSize = sz;
            }

            Transform trOfm = tr.FindChild("m");
            if (trOfm != null)
            {
                // isNotReset false restores unit scale here and the cached particle size above.
                Vector3 scale = isNotReset ? Vector3.one * mScale : Vector3.one;
                trOfm.localScale = scale;
            }
        }


        /// <summary>
        /// Alpha of the selected finger colour, the upper end of the pressure fade.
        /// </summary>
        private float fingerForceAlpha;


        #endregion
        #endregion
    }
}
