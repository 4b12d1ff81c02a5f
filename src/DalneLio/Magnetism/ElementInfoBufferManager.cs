/*
 * Snapshots the physics objects and heroes under the NativeRoot object once per level, then
 * restores that snapshot in place so a retry reuses the same objects. RememberInfo records every
 * Rigidbody2D's position and rotation and caches each SectionHero with its components. It also
 * reads the hero counts and magnetism flag from BattleController, and caches end collisions and,
 * for listed sections, movers. ResetInfo rewinds the bodies, revives the heroes and applies
 * per-section fix-ups. It then hides every hero and, two fixed timesteps later, puts each back and
 * calls BattleController.ResetAllProperty with the remembered counts. ResetInfo's main work
 * depends on the arrays that RememberInfo fills.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace DalneLio.Magnetism
{
    using Battle;
    /// <summary>
    /// Element info buffer manager.
    /// 用于保存关卡中元素的初识状态值
    /// 以方便在重新挑战或者失败时可以恢复初始状态不产生新的对象
    /// 通过预存元素(会产生新对象)进行后续赋值
    /// 即一开始就存在游戏中的对象，打开时会禁用
    /// </summary>
    public class ElementInfoBufferManager : MonoBehaviour
    {
        //外部使用
        public static ElementInfoBufferManager Instance = null;

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="T:DalneLio.Magnetism.ElementInfoBufferManager"/> is inited.
        /// 是否已经进过初始化
        /// </summary>
        /// <value><c>true</c> if is inited; otherwise, <c>false</c>.</value>
        public bool IsInited { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="T:DalneLio.Magnetism.ElementInfoBufferManager"/> is restarting.
        /// 是否正在重新挑战
        /// </summary>
        /// <value><c>true</c> if is restarting; otherwise, <c>false</c>.</value>
        public bool IsRestarting { get; set; }
        //NativeRoot的Truansition组件
        private Transform nativeRoot = null;

        /// <summary>
        /// Parallel arrays filled in RememberInfo: index i in traS, posS and quaS always belongs to
        /// bodyS[i].
        /// </summary>
        private Rigidbody2D[] bodyS;
        private Vector3[] posS;
        private Quaternion[] quaS;
        private Transform[] traS;

        /// <summary>
        /// The out scene heros position.
        /// </summary>
        //保存的最原始状态
        Vector3 outSceneHerosPos = Vector3.up * 5;

        private HeroInfo[] heroInfoS;
        /// <summary>
        /// Filled in pairs, so the n-th transform dequeued gets the n-th position dequeued.
        /// </summary>
        private Queue<Transform> heroQ = new Queue<Transform>();
        private Queue<Vector3> heroV = new Queue<Vector3>();
        //重新挑战时轴需要重新复位
        public DalneLio.Magnetism.Battle.SectionHero[] sectionHeroS;

        private DalneLio.Magnetism.Battle.SectionMovement[] sectionMoverS;

        /// <summary>
        /// The number of the out side blue heros.
        /// </summary>
        //场景外的蓝色英雄数
        int outSideBlueHeroCount = 0;
        /// <summary>
        /// The number of the end blue heros.
        /// </summary>
        //终点处的蓝色英雄数
        int endBlueHeroCount = 0;
        /// <summary>
        /// Has blue hero is or not.
        /// 是否存在蓝色英雄
        /// </summary>
        bool HasBlueHero = false;

        /// <summary>
        /// The number of the out side red heros.
        /// </summary>
        //场景外的红色英雄数
        int outSideRedHeroCount = 0;
        /// <summary>
        /// The number of the end red heros.
        /// </summary>
        //终点处的红色英雄数
        int endRedHeroCount = 0;
        /// <summary>
        /// The has red hero.
        /// 是否存在红色英雄
        /// </summary>
        bool HasRedHero = false;

		/// <summary>
		/// The has magnetism area.
		/// 是否存在磁力域
		/// </summary>
		public bool hasMagnetismArea = false;

        //第一关并不存在
        private int[] moverList = new int[] { 404, 414, 413, 602, 10002, 10004 };

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // GameObject.Find needs an active object named NativeRoot at Awake, and every lookup
            // in this class searches below it. The static Instance then points to the most
            // recently awakened component.
            nativeRoot = GameObject.Find("NativeRoot").transform;
            //初始化是否初始化
            IsInited = false;
			//获取自己的对象
			Instance = this;
        }


        //存储结构体
        public struct HeroInfo
        {
            //GameObject类，英雄对象，用于获得Active
            public GameObject heroObj;
            //磁力英雄类
            public SectionHero section;
            //碰撞体组件
            public Collider2D collider2D;
            //负极组件
            public NegativeIron negaIron;
            //正极组件
            public PositiveIron posiIron;

            public EyeAnimator eye;

            public PointLighter lighter;

            /// <summary>
            /// Reactivates the hero and re-enables its behaviour and collider. The iron components
            /// and the light are optional and skipped when absent; section, collider and eye are
            /// expected to be set.
            /// </summary>
            public void Restart()
            {
                heroObj.SetActive(true);
                section.enabled = true;
                collider2D.enabled = true;
                if (negaIron != null) negaIron.enabled = true;
                if (posiIron != null) posiIron.enabled = true;
                if (lighter != null) lighter.ResetLight();
                section.IsDie = false;
                section.IsVisible = true;
                eye.HasDied = false;
                eye.PlayLive();
            }
        }


        //保存当前关卡的初始英雄状态值到struct中
        public void RememberInfo()
        {
            //如果还未初始化
            if (!IsInited)
            {
                // Set first so that repeated calls keep the first snapshot and later calls do
                // nothing.
                IsInited = true;

                // GetComponentsInChildren without arguments skips inactive objects, so bodies that
                // are disabled at this moment are not recorded.
                bodyS = nativeRoot.GetComponentsInChildren<Rigidbody2D>();
                traS = new Transform[bodyS.Length];
                posS = new Vector3[bodyS.Length];
                quaS = new Quaternion[bodyS.Length];

                //将所有的reidbody中的初始信息存入存储结构体中
                for (int i = 0; i < bodyS.Length; ++i)
                {
                    traS[i] = bodyS[i].transform;
                    posS[i] = traS[i].position;
                    quaS[i] = traS[i].rotation;
                }
				
				//查询当前关卡中所有英雄，获取必要信息存储
                sectionHeroS = nativeRoot.GetComponentsInChildren<SectionHero>();
                heroInfoS = new HeroInfo[sectionHeroS.Length];

                for (int i = 0; i < sectionHeroS.Length; ++i)
                {
                    // Components are looked up once here so that each restart reuses the cached
                    // references instead of searching again.
                    heroInfoS[i].heroObj = sectionHeroS[i].gameObject;
                    heroInfoS[i].negaIron = sectionHeroS[i].GetComponent<NegativeIron>();
                    heroInfoS[i].posiIron = sectionHeroS[i].GetComponent<PositiveIron>();
                    heroInfoS[i].section = sectionHeroS[i];
                    heroInfoS[i].collider2D = sectionHeroS[i].GetComponent<Collider2D>();
                    heroInfoS[i].eye = sectionHeroS[i].GetComponentInChildren<EyeAnimator>();
                    heroInfoS[i].lighter = sectionHeroS[i].GetComponentInChildren<PointLighter>();
                }

                //获得当前的关中英雄配置信息
                BattleController.Instance.GetCurrentSectionProperties(out outSideBlueHeroCount, out endBlueHeroCount, out HasBlueHero, out outSideRedHeroCount, out endRedHeroCount, out HasRedHero, out hasMagnetismArea);

                //EndCollisions集合
                endCollisionS = nativeRoot.GetComponentsInChildren<EndCollision>();

                //单独处理设置可移动物体
                ResetSetMoveObjWithoutRigidbody(false);
            }
        }


        /// <summary>
        /// 生成新的对象,根据现有的数据赋值
        /// Resets the info.
        /// </summary>
        public void ResetInfo()
        {
            //如果已经初始化
            if (IsInited)
            {
                #region 英雄恢复状态
                //设置所有的非侠客恢复到初始状态
                for (int i = 0; i < bodyS.Length; ++i)
                {
					// The body with this exact name keeps its current pose and velocity. Every
					// other body returns to its recorded position and rotation with its motion
					// zeroed.
					if (!traS[i].name.Equals("ActivitySection10001Box_NORENAME"))
					{
						traS[i].position = posS[i];
						traS[i].rotation = quaS[i];
						bodyS[i].velocity = Vector3.zero;
						bodyS[i].angularVelocity = 0;
					}
                }

                //让所有侠客恢复到初始状态并隐藏起来,hero状态给active改为存在
                for (int i = 0; i < heroInfoS.Length; ++i)
                    heroInfoS[i].Restart();

                #endregion 

                // 特殊关卡重新初始化
                // 303, 602
                if (BattleController.Instance.SectionConfig.ID == 303 ||
                    BattleController.Instance.SectionConfig.ID == 602)
                {
                    // For sections 303 and 602, calls SetGravityZero and then ReleaseHero on the
                    // first SpecialSection206OneByOne found below NativeRoot.
                    SpecialSection206OneByOne bar = nativeRoot.GetComponentInChildren<SpecialSection206OneByOne>();
                    bar.SetGravityZero();
                    bar.ReleaseHero();
                }

                // 特殊关卡重新初始化
                // InchWorm
                if (BattleController.Instance.SectionConfig.ID == 507)
                {
                    // For section 507, every HingeJoint2D under each hero's parent is enabled
                    // again.
                    for (int i = 0; i < sectionHeroS.Length; i++)
                    {
                        HingeJoint2D[] hinges = sectionHeroS[i].transform.parent.GetComponentsInChildren<HingeJoint2D>();
                        Array.ForEach(hinges, (sender) =>
                        {
                            sender.enabled = true;
                        });
                    }
                }

                // 特殊关卡重新初始化
                // 手套课1，可移动的手套
                if (BattleController.Instance.SectionConfig.ID == 211)
                {
                    // For section 211, canMove is set back to true on every SpecialSection407Move
                    // found.
                    SpecialSection407Move[] handScript = nativeRoot.GetComponentsInChildren<SpecialSection407Move>();
                    for (int i = 0; i < handScript.Length; i++)
                    {
                        handScript[i].canMove = true;
                    }
                }

                // 特殊关卡重新初始化
                // 重新设置 tween 的始末点
                if (BattleController.Instance.SectionConfig.ID == 10000)
                {
                    SpecialSection10000AxleFix invertedIronAxle = nativeRoot.GetComponentInChildren<SpecialSection10000AxleFix>();
                    // Null-checked, so a section without this component skips the axle reset.
                    if (invertedIronAxle != null)
                    {
                        invertedIronAxle.ResetAxle();
                    }
                }

                // 特殊关卡重新初始化
                // 重新设置 OnGameStart()
                if (BattleController.Instance.SectionConfig.ID == 10004)
                {
                    SpecialSection10001 magSceneNine = nativeRoot.GetComponentInChildren<SpecialSection10001>();
                    // Same guard as above: OnGameStart runs only if the component exists.
                    if (magSceneNine)
                    {
                        magSceneNine.OnGameStart();
                    }
                }


                // This is a static flag, so clearing it affects every SectionHero at once.
                SectionHero.IsDieOfTrap = false;

                #region 将所有的英雄刷回原始位置，并且赋值所有的英雄数据
                // Runs after the bodies are rewound. For heroes whose Rigidbody2D sits on the hero
                // object itself, the positions it queues are therefore the restored ones.
                HandleHeroPosAndResetAllProperty();
                #endregion 
            }

            //还原磁力终点的碰撞
            for (int i = 0; i < endCollisionS.Length; i++)
                endCollisionS[i].ResetColliderAndInEndHeroS();
            // Like the end-collision reset above, this runs even when IsInited is false. It acts
            // only for section ids in moverList, on the movers cached by RememberInfo.
            ResetSetMoveObjWithoutRigidbody(true);

            // coroutine: 滑步完成重开无法磁吸问题.
            StartCoroutine(CoCompleteRestart());
        }

        IEnumerator CoCompleteRestart()
        {
            // IsRestarting is cleared one physics step after ResetInfo schedules this coroutine.
            yield return new WaitForFixedUpdate();
            Instance.IsRestarting = false;
        }

        /// <summary>
        /// 将英雄隐藏并且动画创建初始数据英雄并且赋值
        /// </summary>
        private void HandleHeroPosAndResetAllProperty()
        {
            //将所有的英雄隐藏投放到侠客之家
            for (int i = 0; i < sectionHeroS.Length; i++)
            {
                Transform tr = null;
                tr = sectionHeroS[i].transform;
                heroQ.Enqueue(tr);
                heroV.Enqueue(tr.position);

                tr.gameObject.SetActive(false);
                // Parks each inactive hero at local (0, 5, 0) relative to its parent until the
                // coroutine brings it back.
                tr.localPosition = outSceneHerosPos;
            }

            // 延迟后再把侠客拉回去
            StartCoroutine(CoPutHeroBackAndResetAllProperty());
        }

        /// <summary>
        /// 启动延迟的协程，再将英雄拉回去，并且重设置所有有关英雄的属性
        /// </summary>
        /// <returns>The put hero back and reset all property.</returns>
        IEnumerator CoPutHeroBackAndResetAllProperty()
        {
            // Waits two fixed timesteps of scaled time, for example 0.04 s with a 0.02 s step.
            yield return new WaitForSeconds(Time.fixedDeltaTime*2);
            while (heroQ.Count > 0)
            {
                Transform tr = heroQ.Dequeue();

                tr.position = heroV.Dequeue();

                tr.gameObject.SetActive(true);
            }

            //防止运动物体产生巨大的影响效果
            for (int i = 0; i < bodyS.Length; ++i)
            {
                // Zeroed again after the heroes reappear, so every recorded body starts at rest
                // when the controller resets its properties.
                bodyS[i].velocity = Vector3.zero;
                bodyS[i].angularVelocity = 0;
            }

            // 统一重设所有有关英雄的属性。
            BattleController.Instance.ResetAllProperty(outSideBlueHeroCount, endBlueHeroCount, HasBlueHero, outSideRedHeroCount, endRedHeroCount, HasRedHero, hasMagnetismArea);
        }

        /// <summary>
        /// 对现有的可运动物体在无Rigibody组件下进行复位重置
        /// </summary>
        /// <param name="reset">If set to <c>true</c> reset.</param>
        void ResetSetMoveObjWithoutRigidbody(bool reset)
        {
            //如果当前对象中不包含需要改变的对象id 则返回
            if (!Array.Exists<int>(moverList, (secid) => { return secid == BattleController.Instance.SectionConfig.ID; })) return;

            //进行各种可移动对象的复位或者初始化赋值
            if (reset)
            {
                // A false argument caches the movers and a true argument resets each cached one.
                // The array stays null if no caching call has run for a listed section.
                if (sectionMoverS != null)
                {
                    for (int i = 0; i < sectionMoverS.Length; ++i)
                    {
                        sectionMoverS[i].ResetMove();
                    }
                }
            }
            else
            {
                sectionMoverS = nativeRoot.GetComponentsInChildren<SectionMovement>();
            }
        }

		/// <summary>
		/// The end collisionS.
		/// </summary>
		EndCollision[] endCollisionS = null;
    }
}
