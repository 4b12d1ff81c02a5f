/*
 * Boots the game and drives every scene switch. Awake caches the three canvas roots and subscribes
 * to the scene manager's change event. Start fits the canvases to the screen and asks for the logo
 * scene, and OnSceneChanged then starts the loader for each scene. Loaders instantiate Resources
 * prefabs, putting UI under DefaultCanvas and scene content under NativeRoot, and set
 * GameSceneManager.IsLoadSceneFinish once their last part is in place. The logo coroutine moves on
 * to the loading scene, which builds the config, player, mission, shop and time models in
 * dependency order, starts audio, and then signals that data is ready.
 */
using UnityEngine;
using System.Collections;
using DalneLio;
using DalneLio.Magnetism;
using I2.Loc;
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;
using DalneLio.Magnetism.Menu;
using DalneLio.Magnetism.Shop;

namespace DalneLio.Magnetism
{
    public class GameTotalManager : MonoBehaviour
    {
        /// <summary>
        /// Passed to Debug.SetEnableDebugMode in Awake, so debug mode stays off.
        /// </summary>
        private const bool ENABLE_DEBUG = false;
        //Language config key
        private const string LANGUAGE_KEY = "LANGUAGE_KEY";

        /// <summary>
        /// Parents found by name in Awake: menu prefabs go under DefaultCanvas, windows from
        /// AddWindow under WindowCanvas, and scene content under NativeRoot.
        /// </summary>
        private Transform menuRoot;
        private Transform windowRoot;
        public Transform nativeRoot { get; private set; }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after the
        /// object is destroyed.
        /// </summary>
        public static GameTotalManager Instance;

        //Res match canvase
        public SizeAdapter adapterCanvas;
        public SizeAdapter windowCanvas;
        public SizeAdapter defaulCanvas;
        public SizeAdapter nativeRootSize;

        /// <summary>
        /// Chooses the prefab loaded for GameScene.Story; a StoryID of 3 loads "Stories/Story3".
        /// </summary>
        public int StoryID { get; set; }
        public bool AutoPlayAnnounce { get; set; }

        public bool SlideAuto { get; set; }

		//prefab
		public GameObject googleMangerPref;

        private void Awake()
        {
            Application.targetFrameRate = 40;
            Instance = this;

            Debug.SetEnableDebugMode(ENABLE_DEBUG);

            // The scene manager's roots are set up before the canvases are looked up and before
            // the handler is subscribed.
            GameSceneManager.Instance.InitRoot();
            menuRoot = GameObject.Find("DefaultCanvas").transform;
            windowRoot = GameObject.Find("WindowCanvas").transform;
            nativeRoot = GameObject.Find("NativeRoot").transform;
            // Subscribing in Awake happens before Start asks for the logo scene, so the very first
            // change already reaches OnSceneChanged.
            GameSceneManager.Instance.SceneChangedEvent += OnSceneChanged;
            GameSceneManager.Instance.RestartSceneLoadEvent += RestartBattleSceneLoadHandler;

            //Player default setting
            TimeUtility.InitTimeUtility(5);
            AutoPlayAnnounce = true;
            Screen.sleepTimeout = 60;
        }

        private void Start()
        {
            AdaptResolution();
            // Starts the chain: logo, then loading after ShowLogo's delay; every later switch also
            // arrives through OnSceneChanged.
            GameSceneManager.Instance.ChangeScene(GameScene.Logo);
            DebugManager.Instance.AppendMsg("CurLanIs->" + LocalizationManager.CurrentLanguageCode);
        }

        private void OnSceneChanged(GameScene scene)
        {
            switch (scene)
            {
                case GameScene.Logo:
                    StartCoroutine(ShowLogo());
                    break;

                case GameScene.Loading:
                    StartCoroutine(LoadData());
                    break;

                // Menu and battle both clear the previous battle controller and set EasyTouch's UI
                // compatibility, off for the menu and on in battle; the menu canvas is loaded with
                // isFinalLoad false, so that load never sets IsLoadSceneFinish.
                case GameScene.Menu:
                    BattleController.ClearBattleController();
                    EasyTouch.SetUICompatibily(false);
                    StartCoroutine(CoLoading());
                    StartCoroutine(LoadSceneObject("Global/MainUICanvas", "SectionMaps/SectionMapRoot", false));
                    break;

                case GameScene.Battle:
                    BattleController.ClearBattleController();
                    EasyTouch.SetUICompatibily(true);
                    StartCoroutine(CoLoading());
                    LoadBattleScene();
                    break;

                // Unlike Battle, this neither clears the battle controller nor shows the loading
                // indicator.
                case GameScene.EndlessBattle:
                    EasyTouch.SetUICompatibily(true);
                    LoadEndlessBattleScene();
                    break;

                case GameScene.Story:
                    StartCoroutine(LoadSceneObject(null, string.Format("Stories/Story{0}", StoryID)));
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the current section without going through OnSceneChanged: the same steps as
        /// LoadBattleScene, but with true as CreateSection's third argument and no loading
        /// indicator.
        /// </summary>
        public void RestartBattleSceneLoadHandler()
        {
            BattleController.ClearBattleController();
            EasyTouch.SetUICompatibily(true);
            StartCoroutine(LoadSceneObject("Global/SectionUICanvas", null, false));
            BattleManager.Instance.CreateSection(BattleManager.Instance.CurrentSection, nativeRoot, true);
        }

        /// <summary>
        /// Waits one frame, so the indicator appears in the frame after the scene change rather
        /// than during it.
        /// </summary>
        private IEnumerator CoLoading()
        {
            yield return null;
            LoadingWait.Instance.ShowLoading();
        }

        /// <summary>
        /// The logo load sets IsLoadSceneFinish once the prefab is in; after 3.2 seconds the scene
        /// moves to Loading and the flag is set again.
        /// </summary>
        private IEnumerator ShowLogo()
        {
            StartCoroutine(LoadSceneObject("Global/Logo", null));
            yield return new WaitForSeconds(3.2f);
            GameSceneManager.Instance.ChangeScene(GameScene.Loading);
            GameSceneManager.Instance.IsLoadSceneFinish = true;
        }

        private IEnumerator LoadData()
        {
            // The loading screen is instantiated before any data work starts, so it is on screen
            // while the models build.
            yield return StartCoroutine(LoadSceneObject(null, "Global/Loading"));

            GameConfigData configData = StorageDataUtil.LoadConfig<GameConfigData>();
            GameConfigModel.InitGameConfigModel(configData.RecoverDelay, configData.HealthMax,
                configData.OriginMoney, configData.SectionUnlockCost);
            BattleModel.InitBattleModel();
            DailyMissionModel.InitDailyMissionModel(configData.AdsPaybackHealth, configData.AdsPaybackLimit, configData.MissionResetDelay);
            ShopModel.InitShopModel(configData.RecoverCost);
            PlayerModel.InitPlayerModel();
            // Reads GameConfigModel, so it must follow InitGameConfigModel; in the same way, the
            // refresh check below needs DailyMissionModel and the current map needs PlayerModel.
            TimeManager.Instance.InitTimeController(GameConfigModel.Instance.HealthRecoverDelay, GameConfigModel.Instance.HealthMax);
			//If time have chance since last time.
			TimeUtility.Instance.CheckTimeRefresh(DailyMissionModel.Instance.RefreshDailyMission);

            BattleManager.Instance.CurrentMap = PlayerModel.Instance.NewSectionMap;
            // Audio setup is awaited before DataLoadedSignal is dispatched, so listeners find
            // audio ready.
            yield return StartCoroutine(AudioManager.Instance.InitAudioManager());
            SignalManager.DataLoadedSignal.Dispatch();

            // The share panel is created only when Tags.Platform is KAKAO, after the data has
            // loaded.
            if (Tags.Platform == ShareSDKManager.SHARE_PLATFORM.KAKAO)
            {
                InitKakaoSDK();
            }

            GameSceneManager.Instance.IsLoadSceneFinish = true;
        }

        private void LoadBattleScene()
        {
            StartCoroutine(LoadSceneObject("Global/SectionUICanvas", null, false));
            BattleManager.Instance.CreateSection(BattleManager.Instance.CurrentSection, nativeRoot);
        }

        private void LoadEndlessBattleScene()
        {
            // The load here is synchronous, so IsLoadSceneFinish can be set right after parenting.
            GameObject endlessRoot = Instantiate(Resources.Load<GameObject>("Endless/Endless"));
            endlessRoot.transform.SetParent(nativeRoot,false);
            GameSceneManager.Instance.IsLoadSceneFinish = true;
        }

        /// <summary>
        /// Loads the menu prefab first, then the native prefab, each asynchronously; a null path
        /// skips its part. With isFinalLoad true the flag is set after each loaded part, so when
        /// both paths are given it is first set before the native part is in place.
        /// </summary>
        private IEnumerator LoadSceneObject(string menuPath, string nativePath, bool isFinalLoad = true)
        {
            if (menuPath != null)
            {
                ResourceRequest menuRequest = Resources.LoadAsync<GameObject>(menuPath);
                yield return menuRequest;
                GameObject menuGO = Instantiate(menuRequest.asset as GameObject);
                // Passing false keeps the prefab's local layout under the new parent instead of
                // its world position.
                menuGO.transform.SetParent(menuRoot, false);
                if (isFinalLoad)
                {
                    GameSceneManager.Instance.IsLoadSceneFinish = true;
                }
            }

            if (nativePath != null)
            {
                ResourceRequest nativeRequest = Resources.LoadAsync<GameObject>(nativePath);
                yield return nativeRequest;
                GameObject nativeGO = Instantiate(nativeRequest.asset as GameObject);
                nativeGO.transform.SetParent(nativeRoot, false);
                if (isFinalLoad)
                {
                    GameSceneManager.Instance.IsLoadSceneFinish = true;
                }
            }
        }


        public GameObject AddWindow(GameObject prefab)
        {
            GameObject newWindow = Instantiate(prefab);
            newWindow.transform.SetParent(windowRoot, false);
            return newWindow;
        }

        /// <summary>
        /// Each canvas first gets a base factor of 1 and then SizeAdapter.GetAdaptRate() as its
        /// addition, so all four receive the same rate.
        /// </summary>
        private void AdaptResolution()
        {
            adapterCanvas.SetAdapt(1f);
            windowCanvas.SetAdapt(1f);
            defaulCanvas.SetAdapt(1f);
            nativeRootSize.SetAdapt(1f);
            adapterCanvas.SetAdaptAddition(SizeAdapter.GetAdaptRate());
            windowCanvas.SetAdaptAddition(SizeAdapter.GetAdaptRate());
            defaulCanvas.SetAdaptAddition(SizeAdapter.GetAdaptRate());
            nativeRootSize.SetAdaptAddition(SizeAdapter.GetAdaptRate());

        }

        /// <summary>
        /// MaskCanvas is found by name and must exist in the scene when data loading finishes.
        /// </summary>
        private void InitKakaoSDK()
        {
            GameObject kakaoPanelPrefab = Resources.Load<GameObject>("Global/KakaoSharePanel");
            GameObject kakaoPanel = Instantiate(kakaoPanelPrefab);
            GameObject maskPanel = GameObject.Find("MaskCanvas");
            kakaoPanel.transform.SetParent(maskPanel.transform, false);
        }

        private void OnDestroy()
        {
            // Unsubscribing means the scene manager keeps no handler pointing at a destroyed
            // object.
            GameSceneManager.Instance.SceneChangedEvent -= OnSceneChanged;
            GameSceneManager.Instance.RestartSceneLoadEvent -= RestartBattleSceneLoadHandler;
            Instance = null;
        }

        #region test
        /// <summary>
        /// Passes the string to CompletePurchase unchanged.
        /// </summary>
        public void AddDiamond(string num)
        {
            BuyDiamondController.Instance.CompletePurchase(num);
        }

        /// <summary>
        /// The string argument is ignored; each call adds one and saves the player model at once.
        /// </summary>
        public void AddOneEnergy(string str)
        {
            PlayerModel.Instance.CurrentHealth++;
            PlayerModel.Instance.SavePlayerModel();
        }

        public void AddOneGun(string str)
        {
            PlayerModel.Instance.InvincibleNum++;
            PlayerModel.Instance.SavePlayerModel();
        }
        #endregion

    }
}
