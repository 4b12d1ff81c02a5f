/*
 * Runs one battle section as a lazily created singleton. The map's elements report their creation
 * through the Notify methods, which count down until CoStartGame finds the scene ready and starts
 * play, hooking touch input, the timer and night lighting. During play, timer ticks, power drained
 * by a held finger, and heroes dying or entering and leaving the end zone recompute the remaining
 * stars and call StartSectionEnd, which either starts the win end count or shows the lose window.
 * A win completes when the EndCountFinish signal arrives, which opens the win window or the final
 * story and reports achievements. ClearBattleController unhooks handlers and drops the instance,
 * so the next Instance access builds a fresh controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DalneLio.Magnetism.Menu;

namespace DalneLio.Magnetism.Battle
{
    public class BattleController
    {
        #region Constants

        /// <summary>
        /// Stars a section starts with. The current star count is this minus the number of star
        /// thresholds already passed, so with two thresholds the count can fall from 3 to 1.
        /// </summary>
        public const int OriginStarNum = 3;
        #endregion

        #region Fields

        /// <summary>
        /// Raised on every timer tick with the elapsed whole seconds, capped at 3599.
        /// </summary>
        public System.Action<int> TimeCountEvent;

	    /// <summary>
	    /// Elapsed whole seconds from the play timer, clamped to 3599 in OnTimeCount before
	    /// listeners see it.
	    /// </summary>
	    public int TotalSeconds = 0;

	    /// <summary>
	    /// Raised in power-limited sections with the remaining power after each drain step while a
	    /// finger is held.
	    /// </summary>
	    public System.Action<float> TouchTimeCountEvent;

        /// <summary>
        /// Raised by the LeftStar setter only when the value actually changes.
        /// </summary>
        public System.Action StarChangedEvent;

        /// <summary>
        /// Raised from NotifyComponentCreate on every call that finds the component countdown at or
        /// below zero.
        /// </summary>
        public System.Action ElementCreatedEvent;

        /// <summary>
        /// Raised in CoStartGame after play has begun and the 0.15 second wait has passed, before
        /// the element info buffer is created or reset.
        /// </summary>
        public System.Action GameStartEvent;

        /// <summary>
        /// PlayerPrefs flag. Once it is set to 1, the all-clear time score is no longer reported.
        /// </summary>
        private const string IsReportedAllClearTimeKey = "IsReportedAllClearTime";
        #endregion

        #region Singlton

        /// <summary>
        /// Created lazily by Instance and set back to null by ClearBattleController.
        /// </summary>
        private static BattleController instance;

        /// <summary>
        /// The first access runs the constructor, which subscribes to scene and signal events and
        /// looks up "NativeRoot". That object must therefore exist in the scene when Instance is
        /// first read.
        /// </summary>
        public static BattleController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BattleController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Lets callers test for an instance without creating one, which reading Instance would do.
        /// </summary>
        public static bool HasInstance
        {
            get
            {
                return (instance != null);
            }
        }

        #endregion

        #region Properties

        // 确定关卡进度气泡动画状态
        public bool IsGoGameStopTime;
        public int IsGoGameStopTimeCounter = 0;

        /// <summary>
        /// Created once by StartGoTime, and its CountEvent drives OnTimeCount. It is disposed when
        /// the end count finishes or in ClearBattleController, and stays null in sections that
        /// never start the clock.
        /// </summary>
        public GameTimer PlayTimeCount { get; set; }

        /// <summary>
        /// Backing field. NotifyHeroDie reads it directly so it only calls the setter when a star
        /// can still be lost.
        /// </summary>
        private int leftStar = OriginStarNum;

        public int LeftStar
        {
            get
            {
                return leftStar;
            }
            set
            {
                // Only a real change fires StarChangedEvent. The star count is recomputed on every
                // timer tick and power step, so most recomputations fire nothing.
                if (value != leftStar)
                {
                    leftStar = value;
                    if (StarChangedEvent != null)
                    {
                        StarChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// True from CoStartGame's start until a loss, the end count finish or MakeEnvironmentOK.
        /// CoStartGame checks it so a second run cannot start play twice, and CoChangeLight stops
        /// once it goes false.
        /// </summary>
        public bool IsPlaying
        {
            get;
            set;
        }

        /// <summary>
        /// True while the win end count runs. StartSectionEnd(true) sets it, and CancelSectionEnd
        /// or OnEndCountFinish clears it. The touch handlers ignore input while it is set.
        /// </summary>
        public bool IsEndCount
        {
            get;
            set;
        }

        public bool IsSpecialSection
        {
            get;
            set;
        }


        public SectionConfigData SectionConfig
        {
            get;
            set;
        }

        /// <summary>
        /// Set when CoShowLose opens the lose window.
        /// </summary>
        public GameObject LoseWindowObj
        {
			get;
			private set;
        }

        /// <summary>
        /// Hero tallies per colour. The outSide counts hold heroes created but neither dead nor in
        /// the end zone, and the end counts hold heroes inside the end zone. NotifyHeroEnterEnd and
        /// NotifyHeroExitEnd move one hero between the two. The Has flags record that at least one
        /// hero of that colour was created.
        /// </summary>
        private int outSideBlueHeroCount = 0;
        private int endBlueHeroCount = 0;
        public bool HasBlueHero = false;
        private int outSideRedHeroCount = 0;
        private int endRedHeroCount = 0;
        public bool HasRedHero = false;

        /// <summary>
        /// Set by InitBattleController and ResetAllProperty. ClearBattleController uses it to
        /// decide whether the finger effect handlers need unhooking.
        /// </summary>
        private bool hasMagnetismArea = false;

        public bool HasMagnetismArea
        {
            get
            {
                return hasMagnetismArea;
            }
        }

        /// <summary>
        /// Countdowns of pending creations. InitBattleController fills them from the map and the
        /// Notify methods decrement them. A normal section counts as built once all three are at or
        /// below zero.
        /// </summary>
        private int componentCount = 0;
        private int axleSystemCount = 0;
        private int specialAreaCount;

        /// <summary>
        /// Set by NotifySpecialSectionCreate or MakeEnvironmentOK. It is the only readiness test
        /// for special sections.
        /// </summary>
        private bool specialSectionCreated = false;
        /// <summary>
        /// Set when the battle scene transition finishes. CoStartGame will not start play until
        /// this is true, even if element creation is already complete.
        /// </summary>
        private bool sceneTransFinished = false;
        /// <summary>
        /// True while a single finger is held in a power-limited section. TouchPowerCount keeps
        /// draining power until it goes false.
        /// </summary>
        private bool touching;
        /// <summary>
        /// Star thresholds copied from the section's mode parameters. They are compared against
        /// elapsed seconds in time-limited sections and against remaining power in power-limited
        /// ones.
        /// </summary>
        private int[] starNodes;
        /// <summary>
        /// Pool of inactive finger effect objects. GetFingerFX takes from the front and
        /// RecycleFingerFX adds to the back.
        /// </summary>
        private List<GameObject> fingerFXList;
        /// <summary>
        /// Maps each finger index to the active effect that follows that finger.
        /// </summary>
        private Dictionary<int, Transform> fingerFXDic;

        private Transform nativeRoot;
        /// <summary>
        /// Seconds between light toggles at night. At zero or below, the lights fade off once
        /// instead of toggling.
        /// </summary>
        private float lightChangeInterval;
        private bool lightOn = true;
        private Coroutine lightChangeCoroutine;
        /// <summary>
        /// Remaining power in power-limited sections. It starts at the section's OriginPower and is
        /// drained by how long a finger is held.
        /// </summary>
        public float LeftPower { get; set; }

        private GameObject infoBufferPref;
        /// <summary>
        /// Spine animation of the final story, kept so the completion callbacks can chain its
        /// animations and tap prompts.
        /// </summary>
        private SkeletonAnimation sa;
        #endregion

        #region Constructors

        /// <summary>
        /// Private, so only Instance can create a controller. OnSceneTransed and OnEndCountFinish
        /// each remove their own subscription after the first call.
        /// </summary>
        private BattleController()
        {
            IsPlaying = false;
            IsEndCount = false;
            GameSceneManager.Instance.SceneTransedEvent += OnSceneTransed;
            SignalManager.EndCountFinishSignal.AddListener(OnEndCountFinish);
            fingerFXList = new List<GameObject>();
            fingerFXDic = new Dictionary<int, Transform>();
            nativeRoot = GameObject.Find("NativeRoot").transform;
            infoBufferPref = Resources.Load<GameObject>("ElementInfoBuffer");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles only the first scene transition, because it unsubscribes itself whatever the
        /// scene is. On entering Battle it marks the transition finished, tries to start the game,
        /// may charge energy and saves the player model.
        /// </summary>
        public void OnSceneTransed(GameScene scene)
        {
            GameSceneManager.Instance.SceneTransedEvent -= OnSceneTransed;
            switch (scene)
            {
                case GameScene.Battle:
                    sceneTransFinished = true;
                    // Starts play here when element creation already finished before the
                    // transition. Otherwise a later Notify call starts it.
                    CoroutineUtil.StartMonoCoroutine(CoStartGame());
                    // 非胜前关并且当前无且使用体力
                    if ((!BattleManager.Instance.IsWinPreSection) && (!PlayerModel.Instance.UnlimitedEnergy))
                    {
                        // 关卡不是本剧关卡
                        if (!ActivitySectionDataConfig.IsActivitySection(SectionConfig.ID))
                        {
                            // Energy is charged when the battle scene is entered, not when the
                            // section ends.
                            PlayerModel.Instance.CurrentHealth -= 1;
                        }
                    }
                    // Cleared after the check, so the next entry is charged unless the flag is set
                    // again.
                    BattleManager.Instance.IsWinPreSection = false;
                    PlayerModel.Instance.SavePlayerModel();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Must run before elements report their creation, because it fills the countdowns those
        /// reports decrement. Special sections skip the counts and wait for
        /// NotifySpecialSectionCreate instead.
        /// </summary>
        public void InitBattleController(SectionMapData mapData, SectionConfigData configData, bool hasMagnetismArea, bool isSpecialSection)
        {
            SectionConfig = configData;
            IsSpecialSection = isSpecialSection;
            this.hasMagnetismArea = hasMagnetismArea;
            // Copies every ModeParams entry except the last into the thresholds. For example, [30,
            // 60, 90] gives [30, 60].
            starNodes = new int[configData.ModeParams.Length - 1];
            lightChangeInterval = configData.DarkDelay;
            IsGoGameStopTime = false; // 确定关卡进度气泡动画状态
            IsGoGameStopTimeCounter = 0; // 确定关卡进度气泡动画状态
            for (int i = 0; i < starNodes.Length; ++i)
            {
                starNodes[i] = configData.ModeParams[i];
            }
            if (!IsSpecialSection)
            {
                for (int i = 0; i < mapData.Elements.Length; ++i)
                {
                    // Counts are added onto the current counters, which start at zero in a newly
                    // created controller.
                    componentCount += mapData.Elements[i].Components.Length;
                    if (mapData.Elements[i].IsAxle)
                    {
                        axleSystemCount++;
                    }
                }
                specialAreaCount = mapData.Areas.Length;
            }
        }

        /// <summary>
        /// Called once per created component. A call that takes the count to zero or below tries to
        /// start play, and CoStartGame still checks the axle and area counts itself.
        /// </summary>
        public void NotifyComponentCreate()
        {
            componentCount--;
            if (componentCount <= 0)
            {
                if (ElementCreatedEvent != null)
                {
                    ElementCreatedEvent();
                }
                CoroutineUtil.StartMonoCoroutine(CoStartGame());
            }
        }

        /// <summary>
        /// Same countdown for axle systems. Reaching zero only tries a start, since readiness is
        /// rechecked in CoStartGame.
        /// </summary>
        public void NotifyAxleSystemCreate()
        {
            axleSystemCount--;
            if (axleSystemCount <= 0)
            {
                CoroutineUtil.StartMonoCoroutine(CoStartGame());
            }
        }

        /// <summary>
        /// Same countdown for special areas. It starts at the number of areas in the map.
        /// </summary>
        public void NotifySpecialAreaCreate()
        {
            specialAreaCount--;
            if (specialAreaCount <= 0)
            {
                CoroutineUtil.StartMonoCoroutine(CoStartGame());
            }
        }

        /// <summary>
        /// Adds one hero to its colour's outside count, which the win and lose checks in
        /// NotifyHeroDie and NotifyHeroEnterEnd read.
        /// </summary>
        public void NotifyHeroCreate(SectionHeroType heroType)
        {
            switch (heroType)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.BlueCircle:
                    outSideBlueHeroCount++;
                    HasBlueHero = true;
                    break;
                case SectionHeroType.RedCube:
                case SectionHeroType.RedCircle:
                    outSideRedHeroCount++;
                    HasRedHero = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In special sections this is the only readiness report, so it marks the section built and
        /// tries a start at once.
        /// </summary>
        public void NotifySpecialSectionCreate()
        {
            specialSectionCreated = true;
            CoroutineUtil.StartMonoCoroutine(CoStartGame());
        }

        // 开始游戏场景加载完成
        IEnumerator CoStartGame()
        {
            // Readiness is recomputed on each run because the transition handler and several
            // creation callbacks can all start this coroutine.
            bool isCreateSceneOK = false;
            if (IsSpecialSection)
            {
                isCreateSceneOK = specialSectionCreated;
            }
            else
            {
                isCreateSceneOK = componentCount <= 0 && axleSystemCount <= 0 && specialAreaCount <= 0;
            }
            if(isCreateSceneOK)
            {
                // Loading is marked finished as soon as the scene is built, even before the
                // transition has finished.
                GameSceneManager.Instance.IsLoadSceneFinish = true;
            }


            #region 关卡进度气泡动画状态


            // Holds every run here, checking once per frame, while a window is due before the game
            // starts.
            while (BattleManager.Instance.WillPushWindowBeforeStartGame)
                yield return null;
            #endregion

            // Only the run that sees the transition finished, the scene built and IsPlaying still
            // false goes on to start play.
            bool condition =
                !IsPlaying &&
                sceneTransFinished &&
                isCreateSceneOK;

            if (condition)
            {
                HeroSkillCtr.Instance.StartCoroutine(HeroSkillCtr.Instance.InitHeroSkill());
                // Set before the first yield, so another run of this coroutine that reaches the
                // check later fails it.
                IsPlaying = true;
                yield return new WaitForFixedUpdate();
                // The finger effect and touch-down handlers are hooked only when this section has
                // no magnetism area and the info buffer is absent or also records no area.
                if (!hasMagnetismArea && ElementInfoBufferManager.Instance == null || !hasMagnetismArea && ElementInfoBufferManager.Instance != null && !ElementInfoBufferManager.Instance.hasMagnetismArea )
                {
                    if(!hasMagnetismArea)
                    {
                        // 无特殊地图,将红色赋予全局磁力系数
                        NegativeIron.ResetRedHeroRate(0.4f);
                    }
                    EasyTouch.On_TouchStart += OnFXTouchStart;
                    EasyTouch.On_TouchUp += OnFXTouchUp;
                    EasyTouch.On_TouchDown += OnTouchDown;
                }
				// 含有局部磁场,reset 磁场引力系数
                if (BattleManager.sectionMagnetismAreaDic.ContainsKey(SectionConfig.ID))
                {
                    // A section listed in sectionMagnetismAreaDic overrides the red rate: 0.4 when
                    // its entry is false, otherwise the default physics config's red circle rate.
                    if (!BattleManager.sectionMagnetismAreaDic[SectionConfig.ID])
                    {
                        // 无特殊地图,将红色赋予全局磁力系数
                        NegativeIron.ResetRedHeroRate(0.4f);
                    }
                    else
                    {
                        NegativeIron.ResetRedHeroRate(BattleModel.Instance.DefaultPhysicConfig.RedCircleMagnetismRate);
                    }
                }

                // TimeLimit sections start the clock, and PowerLimit sections set the starting
                // power and hook hold tracking.
                switch (SectionConfig.Mode)
                {
                    case SectionMode.TimeLimit:
                        #region 关固定时间模式
                        // For sections 100, 101, 102 and 107 in Day mode, the clock is skipped
                        // only while no ElementInfoBufferManager instance exists. Every other
                        // TimeLimit section starts it here.
                        if (!((SectionConfig.ID == 100 || SectionConfig.ID == 101 || SectionConfig.ID == 102 || SectionConfig.ID == 107)
                            && (ElementInfoBufferManager.Instance == null && BattleManager.Instance.CurrentPlayMode == PlayMode.Day)))
                        {
                            StartGoTime();
                        }
                        #endregion
                        break;

                    case SectionMode.PowerLimit:
                        // Power starts full, and the touch handlers drain it only while a single
                        // finger is held.
                        LeftPower = SectionConfig.OriginPower;
                        EasyTouch.On_TouchStart += OnTouchStart;
                        EasyTouch.On_TouchUp += OnTouchUp;
                        break;
                }

                switch (BattleManager.Instance.CurrentPlayMode)
                {
                    case PlayMode.Night:
                        // A positive interval cycles the lights in a coroutine. Otherwise the
                        // lights fade off once.
                        if (lightChangeInterval > 0)
                        {
                            lightChangeCoroutine = CoroutineUtil.StartMonoCoroutine(CoChangeLight());
                        }
                        else
                        {
                            LightManager.Instance.FadeOff();
                        }
                        break;
                }


                
                // The fixed delay comes before the buffer check and GameStartEvent.
                yield return new WaitForSeconds(0.15f); // 避免EarthItem.Awake()多次调用问题

                // Whether the buffer exists under NativeRoot decides both the
                // SpecialElementController set-up here and, below, whether the buffer is created
                // or reset.
                if(nativeRoot.FindChild("ElementInfoBuffer") == null )
                {
                    SpecialElementController sec = nativeRoot.gameObject.AddComponent<SpecialElementController>();
                    sec.InitSpecialElement(BattleManager.Instance.CurrentSectionConfig.ID);
                }

                if (GameStartEvent != null)
                {
                    GameStartEvent();
                }

                if (nativeRoot.FindChild("ElementInfoBuffer") == null )
                {
                    // A missing buffer is instantiated under NativeRoot and RememberInfo is
                    // called. An existing one gets ResetInfo instead.
                    GameObject go = GameObject.Instantiate(infoBufferPref);
                    go.name = "ElementInfoBuffer";
                    go.transform.SetParent(nativeRoot);
                    ElementInfoBufferManager.Instance.RememberInfo();
                }
                else
                {
                    ElementInfoBufferManager.Instance.ResetInfo();
                }

                LightningsController.Instance.InitLightnings();





                // 除去珍藏地图.
                if (SectionConfig.MapID >= Tags.loadOnlineFromMapID)
                {
                    // Sections whose MapID is at or above Tags.loadOnlineFromMapID release other
                    // maps' cached bundles one frame later.
                    CoroutineUtil.StartMonoCoroutine(CoUnloadOtherBundleCach());
                }
            }

        }

        /// <summary>
        /// Waits 1.5 seconds, then switches the touch mask off.
        /// </summary>
        IEnumerator CoMakeGameStart()
        {
            yield return new WaitForSeconds(1.5f);
            TouchMask.Instance.SwitchTouchMask(false, false);
        }

        /// <summary>
        /// Forces every readiness condition true and IsPlaying false, so the next CoStartGame run
        /// starts play without waiting for creation reports.
        /// </summary>
        public void MakeEnvironmentOK()
        {
            IsPlaying = false;
            sceneTransFinished = true;
            specialSectionCreated = true;
            componentCount = 0;
            axleSystemCount = 0;
            specialAreaCount = 0;
        }

        /// <summary>
        /// Creates the timer only once. Later calls keep the existing timer and its single
        /// OnTimeCount subscription.
        /// </summary>
        internal void StartGoTime()
        {
            
                    #region 实现全局时钟，将时间由NativeModel->BattleController(Singleton)
                    if (PlayTimeCount == null)
                    {
                        PlayTimeCount = new GameTimer();
                        PlayTimeCount.RealTime = true;                             // 设置时间计时器是使用真实时间或关卡时间（关卡时间会受关卡机关影响）
                        PlayTimeCount.CountEvent += OnTimeCount;
                    }
                    #endregion
        }

        /// <summary>
        /// Toggles the lights every lightChangeInterval plus LIGHT_FADE_TIME. lightOn starts true,
        /// so the first toggle fades off. The second IsPlaying check skips a toggle when play ended
        /// during the wait.
        /// </summary>
        IEnumerator CoChangeLight()
        {
            while (IsPlaying)
            {
                yield return new WaitForSeconds(lightChangeInterval);
                if (IsPlaying)
                {
                    lightOn = !lightOn;
                    if (lightOn)
                    {
                        LightManager.Instance.FadeOn();
                        yield return new WaitForSeconds(LightManager.LIGHT_FADE_TIME);

                    }
                    else
                    {
                        LightManager.Instance.FadeOff();
                        yield return new WaitForSeconds(LightManager.LIGHT_FADE_TIME);

                    }
                }
            }
        }

        /// <summary>
        /// Maps the touch to world space at depth 5.5, dispatches it on SectionTouchSignal, and
        /// moves that finger's effect to follow it.
        /// </summary>
        private void OnTouchDown(Gesture gesture)
        {
            if (IsPlaying && !IsEndCount)
            {
                Vector3 screenPos = new Vector3(gesture.position.x, gesture.position.y, 5.5f);
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
                SignalManager.SectionTouchSignal.Dispatch(worldPos, gesture);

                // The second test relies on Unity's destroyed-object check, so an effect whose
                // object was destroyed is not moved.
                if (fingerFXDic.ContainsKey(gesture.fingerIndex) && fingerFXDic[gesture.fingerIndex])
                {
                    fingerFXDic[gesture.fingerIndex].position = worldPos;
                }
            }
        }

        private void OnTouchStart(Gesture gesture)
        {
            // Only touches with at most one finger start draining, and each such start launches
            // its own TouchPowerCount.
            if (IsPlaying && !IsEndCount && gesture.touchCount <= 1)
            {
                touching = true;
                CoroutineUtil.StartMonoCoroutine(TouchPowerCount());
            }
        }

        private void OnFXTouchStart(Gesture gesture)
        {
            if (IsPlaying && !IsEndCount)
            {
                // Takes an effect from the pool or creates one. The finger's entry is replaced if
                // it already exists.
                GameObject go = GetFingerFX();
                if (fingerFXDic.ContainsKey(gesture.fingerIndex))
                {
                    fingerFXDic[gesture.fingerIndex] = go.transform;
			    }
                else
                {
                    fingerFXDic.Add(gesture.fingerIndex, go.transform);
                }
                go.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 5.5f));
                go.SetActive(true);
            }
        }

        /// <summary>
        /// Each step waits about one frame, subtracts the frame time and recounts stars from the
        /// first threshold at or below LeftPower. With thresholds [20, 10] and LeftPower 15: 20
        /// &lt;= 15 fails and 10 &lt;= 15 holds, so i = 1 and LeftStar = 2. At 5 neither holds, so
        /// i = 2 and LeftStar = 1. Reaching zero ends the section as a loss, and StartSectionEnd
        /// then clears touching, which stops the loop.
        /// </summary>
        IEnumerator TouchPowerCount()
        {
            while (touching)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                LeftPower -= Time.deltaTime;
                int i = 0;
                for (; i < starNodes.Length; ++i)
                {
                    if (starNodes[i] <= LeftPower)
                    {
                        break;
                    }
                }
                LeftStar = OriginStarNum - i;
                if (TouchTimeCountEvent != null)
                {
				    TouchTimeCountEvent(LeftPower);
                }
                if (LeftPower <= 0)
                {
                    StartSectionEnd(false);
                }
            }
        }

        private void OnTouchUp(Gesture gesture)
        {
            // A release counts only when at most one finger was down, matching the rule in
            // OnTouchStart.
            if (gesture.touchCount <= 1)
            {
                touching = false;
            }
        }

        /// <summary>
        /// Returns the finger's effect to the pool and removes its mapping, so a later touch with
        /// the same index gets a fresh entry.
        /// </summary>
        private void OnFXTouchUp(Gesture gesture)
        {
            if (fingerFXDic.ContainsKey(gesture.fingerIndex) && fingerFXDic[gesture.fingerIndex] != null)
            {
                RecycleFingerFX(fingerFXDic[gesture.fingerIndex].gameObject);
                fingerFXDic.Remove(gesture.fingerIndex);
            }
        }

        /// <summary>
        /// Stars count the thresholds already passed, compared against the unclamped seconds. With
        /// thresholds [30, 60], 45 seconds stops at i = 1, giving LeftStar 2. At 70 seconds none is
        /// &gt;= 70, so i = 2 and LeftStar = 1.
        /// </summary>
        private void OnTimeCount(float seconds)
        {
            TotalSeconds = (int)seconds;
            if(TotalSeconds >= 3599)
            {
                TotalSeconds = 3599;
            }
            int i = 0;
            for (; i < starNodes.Length; ++i)
            {
                if (starNodes[i] >= seconds)
                {
                    break;
                }
            }
            LeftStar = OriginStarNum - i;
            if (TimeCountEvent != null)
            {
                TimeCountEvent(TotalSeconds);
            }
        }

        /// <summary>
        /// Any death loses a time-limited or power-limited section. In HeroLimit sections each
        /// death costs a star but never takes the count below 1. The section is lost when no hero
        /// of the dead colour remains outside or in the end zone. It is won when no hero of either
        /// colour remains outside.
        /// </summary>
        public void NotifyHeroDie(SectionHeroType heroType)
        {
            switch (heroType)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.BlueCircle:
                    outSideBlueHeroCount--;
                    break;
                case SectionHeroType.RedCube:
                case SectionHeroType.RedCircle:
                    outSideRedHeroCount--;
                    break;
                default:
                    break;
            }
            switch (SectionConfig.Mode)
            {
                case SectionMode.TimeLimit:
                case SectionMode.PowerLimit:
                    StartSectionEnd(false);
                    break;
                case SectionMode.HeroLimit:
                    // Reads the field so the setter runs only while a star can still be lost.
                    if (leftStar > 1)
                    {
                        LeftStar--;
                    }
                    switch (heroType)
                    {
                        case SectionHeroType.BlueCube:
                        case SectionHeroType.BlueCircle:
                            if (endBlueHeroCount <= 0 && outSideBlueHeroCount <= 0)
                            {
                                StartSectionEnd(false);
                            }
                            else if (outSideBlueHeroCount <= 0 && outSideRedHeroCount <= 0)
                            {
                                StartSectionEnd(true);
                            }
                            break;
                        case SectionHeroType.RedCube:
                        case SectionHeroType.RedCircle:
                            if (endRedHeroCount <= 0 && outSideRedHeroCount <= 0)
                            {
                                StartSectionEnd(false);
                            }
                            else if (outSideBlueHeroCount <= 0 && outSideRedHeroCount <= 0)
                            {
                                StartSectionEnd(true);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Ignored while the info buffer is restarting. Moves one hero from outside into the end
        /// zone, and once no hero of either colour is outside and no end count is running, starts
        /// the win end count.
        /// </summary>
        public void NotifyHeroEnterEnd(SectionHeroType heroType)
        { 
            if(ElementInfoBufferManager.Instance.IsRestarting)
            {
                return;
            }
            switch (heroType)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.BlueCircle:
                    outSideBlueHeroCount--;
                    endBlueHeroCount++;
                    break;
                case SectionHeroType.RedCube:
                case SectionHeroType.RedCircle:
                    outSideRedHeroCount--;
                    endRedHeroCount++;
                    break;
                default:
                    break;
            }
            if (outSideBlueHeroCount <= 0 && outSideRedHeroCount <= 0 && !IsEndCount)
            {
                StartSectionEnd(true);
            }
        }

        /// <summary>
        /// Reverses NotifyHeroEnterEnd. Every exit calls CancelSectionEnd, which lifts the touch
        /// mask and cancels any running end count.
        /// </summary>
        public void NotifyHeroExitEnd(SectionHeroType heroType)
        {
            if(ElementInfoBufferManager.Instance.IsRestarting)
            {
                return;
            }
            switch (heroType)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.BlueCircle:
                    endBlueHeroCount--;
                    outSideBlueHeroCount++;
                    break;
                case SectionHeroType.RedCube:
                case SectionHeroType.RedCircle:
                    endRedHeroCount--;
                    outSideRedHeroCount++;
                    break;
                default:
                    break;
            }
            // Runs on every exit, dispatching the cancel signal even when no end count was
            // running.
            CancelSectionEnd(false);
        }

        /// <summary>
        /// Does nothing once play has stopped. It masks touch and hides lightning. A win starts the
        /// end count once, and a loss stops play and shows the lose window. In both cases the
        /// finger effects return to the pool and hold-draining stops. A win leaves IsPlaying true
        /// until the count finishes, so a death during the count still turns it into a loss.
        /// </summary>
        private void StartSectionEnd(bool win)
        {
            if (IsPlaying)
            {
                TouchMask.Instance.SwitchTouchMask(true, false);
                #region 判断即将进入闪电关则屏蔽闪电…
                LightningsController.Instance.HideAllLightning();
                #endregion

                if (win && !IsEndCount)
                {
                    IsEndCount = true;
                    SignalManager.EndCountStartSignal.Dispatch();
                }
                else if (!win)
                {
                    IsPlaying = false;
                    CoroutineUtil.StartMonoCoroutine(CoShowLose());
                }
                foreach (var item in fingerFXDic)
                {
                    RecycleFingerFX(item.Value.gameObject);
                }
                fingerFXDic.Clear();
                if (touching)
                {
                    touching = false;
                }
            }
        }

        /// <summary>
        /// Cancels any running end count but keeps touch masked, and disables the invincible
        /// button. Section 200 also stops its guide's repeating check. After one second it
        /// dispatches the lose signal and opens the lose window.
        /// </summary>
        IEnumerator CoShowLose()
        {
            CancelSectionEnd(true);
			HeroSkillCtr.Instance.sectionUI.InvincibleBtn.interactable = false;
			
            if (SectionConfig.ID == 200)
            {
                GuideView gv = nativeRoot.GetComponentInChildren<GuideView>();
                if (gv != null)
                {
                    gv.CancelInvoke("CheckIsCannotWin");
                }
            }
            yield return CoroutineUtil.WaitForRealSeconds(1);
            SignalManager.LoseGameSignal.Dispatch();
            LoseWindowObj = DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/Lose/LoseWindow"));
			
			// The counter is incremented before the modulo. With a gap of 3, the 3rd, 6th and 9th
			// losses open the notice.
			if (++AdsTotalMgr.Instance.SectionLoseNum % Tags.SectionPlayVideoAdsGapNum == 0)
			{
				// every SectionPlayVideoAdsGapNum-th loss offers a skill point for a video ad, over the lose window
				LoseWindowObj.GetComponent<BattleWindowView>().EnableWindow(false);
				DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/NoticeVideoAdsWindow"));
			}
        }

        /// <summary>
        /// Handles only one finish, because it unsubscribes itself first. It disposes the timer and
        /// ends play, then shows the final story or the win window. After that it dispatches the
        /// win signal and records missions and achievements.
        /// </summary>
        private void OnEndCountFinish()
        {
            SignalManager.EndCountFinishSignal.RemoveListener(OnEndCountFinish);

            IsGoGameStopTime = false;
            #region 终止全局计时器
            if (PlayTimeCount != null)
            {

                PlayTimeCount.Dispose();
            }
            #endregion

            IsEndCount = false;
            IsPlaying = false;

            // PlayFinalStoryDetector returns true only when it started the story, whose last step
            // opens the win window itself.
            if (!PlayFinalStoryDetector())
            {
                GuideSectionPassSectionDetector();
                DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/Win/WinWindow"));
                OpenStoreToScoreUs114();
            }
            SignalManager.WinGameSignal.Dispatch();
            DailyMissionModel.Instance.ProceedCompleteNewSection(SectionConfig.ID, LeftStar, BattleManager.Instance.CurrentPlayMode);
            DailyMissionModel.Instance.ProceedFinishSections(4);

            MapPassAchieveDetector();
        }

        /// <summary>
        /// In section 200, stops the guide's repeating check. In section 214, when it is the newest
        /// day section and the night guide flag is still unset, adds GuideNightView.
        /// </summary>
        private void GuideSectionPassSectionDetector()
        {
            if (SectionConfig.ID == 200)
            {
                GuideView gv = nativeRoot.GetComponentInChildren<GuideView>();
                if (gv != null)
                {
                    gv.CancelInvoke("CheckIsCannotWin");
                }
            }
            if (PlayerPrefs.GetInt("isGuidedNightModel", 0) == 0)
            {
                if (SectionConfig.ID == 214 && PlayerModel.Instance.NewDaySection == 214)
                {
                    nativeRoot.gameObject.AddComponent<GuideNightView>();
                }
            }
        }

        /// <summary>
        /// Shows the prompt only in section 114, in Day mode, while the flag is unset. Both buttons
        /// set the flag, so the prompt appears once.
        /// </summary>
        private void OpenStoreToScoreUs114()
        {
            if (SectionConfig.ID == 114 && PlayerPrefs.GetInt("isPlayedGoStore", 0) == 0 && BattleManager.Instance.CurrentPlayMode == PlayMode.Day)
            {
                string Url = string.Format("market://details?id={0}", Application.bundleIdentifier);
                DisplayUtil.ShowOKCancelWindow("Notify_ScoreUs", () =>
                {
                    PlayerPrefs.SetInt("isPlayedGoStore", 1);

                    GameObject go = GameObject.Find("OKCancelWindow(Clone)");
                    if (go == null)
                    {
                        return;
                    }

                    Transform tra = go.transform.FindChild("Panel/ContentText");
                    if (tra == null)
                    {
                        return;
                    }

                    UnityEngine.UI.Text mText = tra.GetComponent<UnityEngine.UI.Text>();
                    string head = mText.text;
                }
                , () =>
                {
                    PlayerPrefs.SetInt("isPlayedGoStore", 1);
                });
            }
        }

        /// <summary>
        /// Plays at most once, guarded by a PlayerPrefs flag set at the story's end. It plays only
        /// in section 814 when that is the player's newest section in the current mode, starting
        /// "ani1" with a completion handler that chains the rest.
        /// </summary>
        private bool PlayFinalStoryDetector()
        {
            if (PlayerPrefs.GetInt("isPlayedFinalStory", 0) != 0)
            {
                return false;
            }
            if (SectionConfig.ID == 814)
            {
                if ((BattleManager.Instance.CurrentPlayMode == PlayMode.Day && PlayerModel.Instance.NewDaySection == 814) || (BattleManager.Instance.CurrentPlayMode == PlayMode.Night && PlayerModel.Instance.NewNightSection == 814))
                {
                    GameObject storyPre = Resources.Load<GameObject>("Stories/StoryFinal");
                    GameObject fs = GameObject.Instantiate(storyPre);
                    fs.transform.SetParent(nativeRoot);
                    sa = fs.GetComponent<SkeletonAnimation>();
                    sa.state.Complete += OnAnimationComplete1;
                    sa.state.SetAnimation(0, "ani1", false);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes itself so it fires once, then waits for a tap through PlayGoOn before playing
        /// "ani2".
        /// </summary>
        void OnAnimationComplete1(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            sa.state.Complete -= OnAnimationComplete1;
            PlayGoOn(() => 
                {
                   
                    sa.state.Complete += OnAnimationComplete2;
                    sa.state.SetAnimation(0, "ani2", false);
                    
                });
        }

        /// <summary>
        /// After "ani2" and a tap, moves the story up to y 9 over one second. It then opens the win
        /// window, destroys the story and sets the played flag.
        /// </summary>
        void OnAnimationComplete2(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            sa.state.Complete -= OnAnimationComplete2;
            PlayGoOn(() => 
                {

                    sa.transform.DOMoveY(9f, 1).SetAutoKill(true).OnComplete(() =>
                        {
                            DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/Win/WinWindow"));
                            GameObject.Destroy(sa.gameObject);
                            PlayerPrefs.SetInt("isPlayedFinalStory", 1);
                        });
                });
        }

        /// <summary>
        /// Looping prompt tween, kept in a field so the tap check inside its own update callback
        /// can pause and kill it.
        /// </summary>
        Tweener tween = null;
        /// <summary>
        /// Scales the story's first child to 1 over 0.5 seconds, then pulses it between 1 and 0.9.
        /// A mouse press seen during a tween update runs the callback, hides the prompt and kills
        /// the loop.
        /// </summary>
        void PlayGoOn(System.Action playOkBlock)
        {
            Transform goOnImg = sa.transform.GetChild(0);
            goOnImg.DOScale(1, 0.5f).SetAutoKill(true).OnComplete(() =>
                {
                    tween = goOnImg.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo).OnUpdate(() =>
                        {
                            if (Input.GetMouseButtonDown(0))
                            {
                                if (playOkBlock != null)
                                {
                                    playOkBlock();
                                }
                                tween.Pause();
                                goOnImg.localScale = Vector3.zero;
                                tween.Kill(false);
                            }
                        });
                });
        }

        /// <summary>
        /// Section 100 in Day mode reports its own achievement. Beyond that, only IDs ending in 14
        /// go on, and ID / 100 - 1 picks the map achievement; for example, 314 gives index 2.
        /// Section 814 also reports the all-clear, the clear time and the star totals.
        /// </summary>
        private void MapPassAchieveDetector()
        {
            if(SectionConfig.ID == 100 && BattleManager.Instance.CurrentPlayMode == PlayMode.Day)
            {
                GameCenterManager.GetInstance().ReportProgress(Tags.achieve_HiMrQ, 1);
            }

            if (SectionConfig.ID % 100 != 14)
            {
                return;
            }

            switch (BattleManager.Instance.CurrentPlayMode)
            {
                case PlayMode.Day:
                    GameCenterManager.GetInstance().ReportProgress(Tags.achieve_Maps[SectionConfig.ID / 100 - 1], 1);
                    if (SectionConfig.ID == 814)
                    {
                        GameCenterManager.GetInstance().ReportProgress(Tags.achieve_ALLCLEAR, 1);
                        if (ES2.Exists("INSTALL_TIME_KEY") && PlayerPrefs.GetInt(IsReportedAllClearTimeKey, 0) == 0)
                        {
                            // Minutes elapsed since the stored install time, reported at most once
                            // because the flag is set right after.
                            TimeSpan span = new TimeSpan(DateTime.Now.Ticks - DateTime.Parse(ES2.Load<string>("INSTALL_TIME_KEY")).Ticks);
                            GameCenterManager.GetInstance().ReportScore(Tags.score_ClearTime, (int)span.TotalMinutes);
                            PlayerPrefs.SetInt(IsReportedAllClearTimeKey, 1);
                        }

                        int totalStar = 0;
                        foreach (var item in PlayerModel.Instance.DayStarRecordDic)
                        {
                            totalStar += item.Value;
                        }
                        // Compares the sum of all day star records against 360.
                        if (totalStar >= 360)
                        {
                            GameCenterManager.GetInstance().ReportProgress(Tags.achieve_ALLSTARS, 1);
                        }
                    }
                    break;
                case PlayMode.Night:
                    if (SectionConfig.ID == 814)
                    {
                        int totalStar = 0;
                        foreach (var item in PlayerModel.Instance.DayStarRecordDic)
                        {
                            totalStar += item.Value;
                        }
                        foreach (var item in PlayerModel.Instance.NightStarRecordDic)
                        {
                            totalStar += item.Value;
                        }
                        // Requires day plus night stars of at least 723 and a newest day section
                        // beyond 814.
                        if (totalStar >= 723 && PlayerModel.Instance.NewDaySection >= 815)
                        {
                            GameCenterManager.GetInstance().ReportProgress(Tags.achieve_EveryPenny, 1);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The mask argument decides whether touch stays masked. The hero-exit path passes false to
        /// unmask, and the lose path passes true to keep the mask on.
        /// </summary>
        private void CancelSectionEnd(bool mask)
        {
            TouchMask.Instance.SwitchTouchMask(mask, false);
            
            IsEndCount = false;
            SignalManager.EndCountCancelSignal.Dispatch();
        }

        /// <summary>
        /// Unhooks handlers using the same hasMagnetismArea and Mode checks, so SectionConfig must
        /// be set. It stops the timer and light cycling, and resets lights and lightning. Then it
        /// drops the instance.
        /// </summary>
        public static void ClearBattleController()
        {
            if (instance != null)
            {
                SignalManager.EndCountFinishSignal.RemoveListener(instance.OnEndCountFinish);
                if (!instance.hasMagnetismArea)
                {
                    EasyTouch.On_TouchDown -= instance.OnTouchDown;
                    EasyTouch.On_TouchStart -= instance.OnFXTouchStart;
                    EasyTouch.On_TouchUp -= instance.OnFXTouchUp;
                }

                switch (instance.SectionConfig.Mode)
                {
                    case SectionMode.PowerLimit:
                        EasyTouch.On_TouchStart -= instance.OnTouchStart;
                        EasyTouch.On_TouchUp -= instance.OnTouchUp;
                        break;
                }
                if (instance.PlayTimeCount != null)
                {

                    instance.PlayTimeCount.Dispose();
                }
                if (instance.lightChangeCoroutine != null)
                {
                    CoroutineUtil.Instance.StopCoroutine(instance.lightChangeCoroutine);
                }
                LightManager.Instance.ResetLight();
                LightningsController.Instance.ClearLightnings();
                instance = null;
            }
        }

        /// <summary>
        /// Reuses the oldest pooled effect. Otherwise it loads the ring prefab chosen by
        /// CurrentFingerFXId modulo 300, so 302 gives "Ring2". Effects come back inactive, and
        /// callers activate them.
        /// </summary>
        public GameObject GetFingerFX()
        {
            if (fingerFXList.Count > 0)
            {
                GameObject tmpGo = fingerFXList[0];
                fingerFXList.RemoveAt(0);
                return tmpGo;
            }
            else
            {
                GameObject tmpGo = GameObject.Instantiate(Resources.Load<GameObject>("FingerRing/Ring" + PlayerModel.Instance.CurrentFingerFXId % 300));
                tmpGo.GetComponent<FingerFX>().InitFingerFX(BattleModel.Instance.DefaultPhysicConfig.FingerMagnetismRadius);
                tmpGo.transform.SetParent(nativeRoot, false);
                return tmpGo;
            }
        }

        /// <summary>
        /// Deactivates the effect and adds it to the pool so GetFingerFX can reuse it.
        /// </summary>
        public void RecycleFingerFX(GameObject fxGO)
        {
            fxGO.SetActive(false);
            fingerFXList.Add(fxGO);
		}

        /// <summary>
        /// Destroys the active and pooled effect objects. When the section has magnetism areas, it
        /// also resets each MagnetismArea under NativeRoot.
        /// </summary>
        public void DestroyAllFingerFX()
        {
            foreach (var item in fingerFXDic)
            {
                GameObject.Destroy(item.Value.gameObject);
            }
            for (int i = 0; i < fingerFXList.Count; ++i)
            {
                if (fingerFXList[i] != null)
                {
                    GameObject.Destroy(fingerFXList[i].gameObject);
                }
            }

            if (hasMagnetismArea)
            {
                MagnetismArea[] mArr = nativeRoot.GetComponentsInChildren<MagnetismArea>();
                for (int i = 0; i < mArr.Length; ++i)
                {
                    mArr[i].ResetMagnetismArea();
                }
            }
        }

        /// <summary>
        /// Destroys each direct child of NativeRoot whose name contains "Guide". Unity defers
        /// Destroy to the end of the frame, so the child indices stay valid during the loop.
        /// </summary>
        public void DestroyAllGuide()
        {
            for (int i = 0; i < nativeRoot.childCount; ++i)
            {
                Transform tra = nativeRoot.GetChild(i);
                if (tra.name.Contains("Guide"))
                {
                    GameObject.Destroy(tra.gameObject);
                }
            }
        }
        /// <summary>
        /// Snapshot of the hero tallies and the magnetism flag. ResetAllProperty writes the same
        /// seven values back in the same order.
        /// </summary>
        public void GetCurrentSectionProperties(out int _outSideBlueHeroCount, out int _endBlueHeroCount, out bool _HasBlueHero, out int _outSideRedHeroCount, out int _endRedHeroCount, out bool _HasRedHero, out bool _hasMagnetismArea)
        {
            _outSideBlueHeroCount = outSideBlueHeroCount;
            _endBlueHeroCount = endBlueHeroCount;
            _HasBlueHero = HasBlueHero;
            _outSideRedHeroCount = outSideRedHeroCount;
            _endRedHeroCount = endRedHeroCount;
            _HasRedHero = HasRedHero;
            _hasMagnetismArea = hasMagnetismArea;
        }

        public void ResetAllProperty(int _outSideBlueHeroCount, int _endBlueHeroCount, bool _HasBlueHero, int _outSideRedHeroCount, int _endRedHeroCount, bool _HasRedHero, bool _hasMagnetismArea)
        {
            outSideBlueHeroCount = _outSideBlueHeroCount;
            endBlueHeroCount = _endBlueHeroCount;
            HasBlueHero = _HasBlueHero;
            outSideRedHeroCount = _outSideRedHeroCount;
            endRedHeroCount = _endRedHeroCount;
            HasRedHero = _HasRedHero;
            hasMagnetismArea = _hasMagnetismArea;
        }


        #endregion

        #region 释放非珍藏地图资源

        /// <summary>
        /// Waits one frame, then releases cached bundles. It releases those whose key contains
        /// "section" but is not this map's section prefab, and also the maps prefab bundle. Keys
        /// and bundles are matched by index.
        /// </summary>
        IEnumerator CoUnloadOtherBundleCach()
        {

            yield return null;

            string[] keys = AssetLoadManager.Instance.GetAllBundleCacheKey();
            BraraLio.DJAssetBundle[] bundles = AssetLoadManager.Instance.GetAllBundleCacheValue();
            for (int i = 0; i < keys.Length; i++)
            {
                // && binds tighter than ||, so "newprefabs/maps.prefab" is released regardless of
                // the first test. With MapID 5, "newprefabs/section5.prefab" is kept.
                if (keys[i].Contains("section")
                   &&
                    keys[i] != string.Format("newprefabs/section{0}.prefab", SectionConfig.MapID)
                   ||

                   keys[i].Equals("newprefabs/maps.prefab")

                    )

                {
                    bundles[i].Release(true);
                }
            }
        }

        #endregion
    }
}
