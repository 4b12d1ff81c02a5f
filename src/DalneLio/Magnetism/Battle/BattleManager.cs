/*
 * Builds a level's scene content under a given root and hands its configuration to
 * BattleController, acting as a lazily created singleton that keeps the current map, section and
 * config between levels. CreateSection stores the id and then takes one of two paths. Ordinary
 * sections load their map data from storage and spawn background, elements and areas through
 * independent coroutines. Activity sections, and the ids in the fixed special list, load one whole
 * prefab instead. On both paths InitBattleController is called before any of the asynchronous
 * instantiation finishes, and on restart nothing is spawned again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DalneLio;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 战斗管理。此类在新关卡开始前调用，不存在于Game的一次生命周期中，Game关闭时才消失。
    /// </summary>
    public class BattleManager
    {
        /// <summary>
        /// “BattleManager”的静态变量
        /// </summary>
        static BattleManager instance = null;

        /// <summary>
        /// 私有构造防止意外构造新实例。
        /// </summary>
        BattleManager() { }

        /// <summary>
        /// 公共静态属性以获取静态变量（单例模式）
        /// </summary>
        public static BattleManager Instance
        {
            get
            {
                // Created on first access and never cleared in this class, so HasInstance turns
                // true as soon as anything reads Instance.
                if (instance == null)
                {
                    instance = new BattleManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// 判斷BattleManager 的 instance是否不為空
        /// </summary>
        public  static  bool HasInstance
        {
            get
            {
                // Lets callers test for the singleton without creating it, which reading Instance
                // would do.
                return instance != null;
            }
        }

        /// <summary>
        /// 当前地图.
        /// </summary>
        public int CurrentMap { get; set; }

        /// <summary>
        /// 当前关卡.
        /// </summary>
        public int CurrentSection { get; set; }

        /// <summary>
        /// 当前玩法.
        /// </summary>
        public PlayMode CurrentPlayMode { get; set; }

        /// <summary>
        /// 当前关卡的基本配置.
        /// </summary>
        public SectionConfigData CurrentSectionConfig { get; set; }

        /// <summary>
        /// 注意，只适用于普通关卡，活动关要使用其他机制
        /// </summary>
        public string CurrentMapPrefabPrefix { get; set; }

        /// <summary>
        /// 用于判断前一关卡是否赢（显示铁球全满怩ト。
        /// </summary>
        public bool IsWinPreSection { get; set; }

        /// <summary>
        /// 用于同步显示向导页面。
        /// </summary>
        public bool WillPushWindowBeforeStartGame { get; set; }

        /// <summary>
        /// 生产关卡.
        /// </summary>
        /// <param name="sectionId">关卡ID.</param>
        /// <param name="root">SectionMapRoot</param>
        public void CreateSection(int sectionId, Transform root, bool isRestart = false)
        {
            // Stored before branching because CreateNotActivitySection reads CurrentSection to
            // index the section list.
            CurrentSection = sectionId;

            // NOTE 是普通关则调用这里
            if (!ActivitySectionDataConfig.IsActivitySection(sectionId))
            {
                CreateNotActivitySection(sectionId, root, isRestart);
            }
            // NOTE 是活动关则调用这里
            else
            {
                CreateActivitySection(sectionId, root, isRestart);
            }
            
            // NOTE 如果是重新挑战这里，执行所有对象创建后，在消息上设置一些环境或重做一个对象。
            if (isRestart)
            {
                // Runs after InitBattleController on either path. Because a restart spawns nothing
                // new, this is the step that brings the existing scene back into shape.
                BattleController.Instance.MakeEnvironmentOK();
            }
        }

        /// <summary>
        /// Fills CurrentMap, the prefab prefix and CurrentSectionConfig from BattleModel. It then
        /// builds the section either as a special prefab section or from stored map data.
        /// </summary>
        private void CreateNotActivitySection(int sectionId, Transform root, bool isRestart)
        {
            CurrentMap = BattleModel.Instance.SectionMapDic[sectionId];
            // Computed before the special check so that CreateBackground can build its resource
            // path from it.
            CurrentMapPrefabPrefix = GetMapSpecialPrefabPrefix(CurrentMap);
            // The per-map list is indexed by the section id modulo 100. For example, section 305
            // reads entry 5 of the list for the map that SectionMapDic gives for 305.
            CurrentSectionConfig = BattleModel.Instance.SectionLists[CurrentMap][CurrentSection % 100];
            // NOTE 如果当前关卡是特殊的那就返回真
            bool isSpecialSection = System.Array.Exists<int>(specialSectionIds, (id)=> { return id == sectionId; });
            //根据特殊关卡列表创建对应的特殊关卡
            if (isSpecialSection)
            {
                // NOTE 接收非活动关卡的基本配置信息、磁力域信息到磁力控制菅蚩
                // HINT 目前207不在里面的原因是，特殊 关卡共用配置信息，并没有207、208那些的具体ID的判断条件。
                BattleController.Instance.InitBattleController(new SectionMapData(), CurrentSectionConfig, sectionMagnetismAreaDic[sectionId], true);

                // Every id in specialSectionIds also has a key in sectionMagnetismAreaDic, so the
                // lookup that supplies the magnetism flag above finds its entry. The prefab is
                // loaded only on a first start, because a restart keeps the existing one.
                if (!isRestart)
                {
                    CoroutineUtil.StartMonoCoroutine(CreateSpecialSection(sectionId, root));
                }
            }
            else
            {
                // Stored map data is read only on this path; special and activity sections pass an
                // empty SectionMapData instead.
                SectionMapData mapData = StorageDataUtil.LoadSectionMap(sectionId);

                // 布尔量判断当前配置是否有磁力区，初始值为否。
                bool mapHasMagnetismArea = false;

                // Background, elements and areas each start as separate coroutines, so they can
                // finish in any order and after InitBattleController below has already run.
                if (!isRestart)
                {
                    CoroutineUtil.StartMonoCoroutine(CreateBackground(root));

                    CreateElements(mapData.Elements, root);

                    CreateAreas(mapData.Areas, root);

                    // Stops at the first MagnetismEffectivity area. On restart this scan is
                    // skipped, and the flag passed to the controller stays false.
                    for (int i = 0; i < mapData.Areas.Length; i++)
                    {
                        if (mapData.Areas[i].AreaType == SectionAreaType.MagnetismEffectivity)
                        {
                            mapHasMagnetismArea = true;
                            break;
                        }
                    }
                }

                // NOTE 接收非活动关卡的基本配置信息、磁力域信息到磁力控制菅蚩
                BattleController.Instance.InitBattleController(mapData, CurrentSectionConfig, mapHasMagnetismArea, false);
            }
        }

        /// <summary>
        /// Takes the config and map id from ActivitySectionDataConfig rather than BattleModel.
        /// CurrentMapPrefabPrefix is not touched here and keeps whatever the last ordinary section
        /// set.
        /// </summary>
        private void CreateActivitySection(int sectionId, Transform root, bool isRestart = false)
        {
            CurrentSectionConfig = ActivitySectionDataConfig.GetConfigData(sectionId);
            // HINT 此处不用判断是活动关卡是因为入口已经判断过了
            CurrentMap = CurrentSectionConfig.MapID;

            // NOTE 接收非活动关卡的基本配置信息、磁力域信息到磁力控制菅蚩
            BattleController.Instance.InitBattleController(new SectionMapData(), CurrentSectionConfig, ActivitySectionDataConfig.HasMagnetismArea(sectionId), true);

            if (!isRestart)
            {
                CoroutineUtil.StartMonoCoroutine(CreateSpecialSection(sectionId, root));
            }
        }

        /// <summary>
        /// 创建太乙分光关卡以前的背景
        /// </summary>
        /// <param name="sectionId">关卡编号</param>
        /// <param name="root">父类节点</param>
        /// <returns></returns>
        IEnumerator CreateSpecialSection(int sectionId, Transform root)
        {
            //当地图编号大于8时，直接读取
            if (CurrentMap >= Tags.loadOnlineFromMapID)
            {
                //组合预置物路径
                string path = string.Format("newprefabs/section{0}.prefab", instance.CurrentMap);
                // Maps at or above Tags.loadOnlineFromMapID load through AssetLoadManager from a
                // per-map path, with the asset name SpecialSection plus the id. Instantiation
                // happens later, in the callback, so the coroutine itself ends without yielding.
                AssetLoadManager.Instance.LoadObject<GameObject>(path, "SpecialSection" + sectionId, (pref) => {

                    GameObject go = UnityEngine.Object.Instantiate(pref);
                    // worldPositionStays is false, so the prefab keeps its local layout relative
                    // to root.
                    go.transform.SetParent(root, false);

                    // 祚AGAME里面添加SectionMapObject的脚本，因为直接在预置物点上，会引起NULL，现在必须创完预置物，才可添加脚本。
                    CoroutineUtil.StartMonoCoroutine(CoNotifySpecialSectionCreate());
                });
            }
            //返回兼容格式
            else
            {
                // Maps below the threshold load SpecialSections/SpecialSection{id} from Resources
                // and yield until the request completes.
                ResourceRequest request = Resources.LoadAsync<GameObject>(string.Format("SpecialSections/SpecialSection{0}", sectionId));
                yield return request;

                GameObject go = UnityEngine.Object.Instantiate(request.asset as GameObject);
                go.transform.SetParent(root, false);

                // 祚AGAME里面添加SectionMapObject的脚本，因为直接在预置物点上，会引起NULL，现在必须创完预置物，才可添加脚本。
                CoroutineUtil.StartMonoCoroutine(CoNotifySpecialSectionCreate());
            }
        }

        /// <summary>
        /// 通知磁域活动关卡创建完成
        /// </summary>
        /// <returns>返回IEnumerator</returns>
        IEnumerator CoNotifySpecialSectionCreate()
        {
            // Delays the notification until at least one physics step and one end of frame after
            // instantiation.
            yield return new WaitForFixedUpdate();
            yield return new WaitForEndOfFrame();

            BattleController.Instance.NotifySpecialSectionCreate();
        }

        /// <summary>
        /// Online maps load the asset named prefix plus Background. Other maps use the Resources
        /// path Map{map}/{prefix}Background; for example, map 3 gives Map3/ThreeBackground.
        /// </summary>
        IEnumerator CreateBackground(Transform root)
        {

            //当地图编号大于8时，直接读取
            if (Instance.CurrentMap >= Tags.loadOnlineFromMapID)
            {
                //组合预置物路径
                string path = string.Format("newprefabs/section{0}.prefab", instance.CurrentMap);
                AssetLoadManager.Instance.LoadObject<GameObject>( path, string.Format("{0}Background", CurrentMapPrefabPrefix), (pref)=> {

                    GameObject go = UnityEngine.Object.Instantiate(pref);
                    go.transform.SetParent(root, false);
                });
            }
            //返回兼容格式
            else
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>(
                    string.Format("Map{0}/{1}Background", CurrentMap, CurrentMapPrefabPrefix)
                   );
                yield return request;

                GameObject go = UnityEngine.Object.Instantiate(request.asset as GameObject);
                go.transform.SetParent(root, false);
            }
        }

        /// <summary>
        /// 创建棋盘元素.
        /// </summary>
        /// <param name="elements">Elements.棋盘元素.</param>
        /// <param name="root">动态的棋盘根节点</param>
        void CreateElements(SectionElementData[] elements, Transform root)
        {

            // Each element gets its own coroutine, so elements appear over later frames rather
            // than before this method returns.
            for (int i = 0; i < elements.Length; i++)
            {
                CoroutineUtil.StartMonoCoroutine(CoCreateElement(elements[i], root));
            }
        }

        IEnumerator CoCreateElement(SectionElementData element, Transform root)
        {
            GameObject go = null;
            SectionElement script = null;

            // An axle element is a loaded Common/AxleWood instance, and any other element starts
            // as an empty GameObject. In both cases InitElement builds the rest from the data once
            // the object is parented.
            if (element.IsAxle)
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>("Common/AxleWood");
                yield return request;

                go = UnityEngine.Object.Instantiate(request.asset as GameObject);

                script = go.AddComponent<SectionElement>();
            }
            else
            {
                go = new GameObject("SectionElement");

                script = go.AddComponent<SectionElement>();
            }

            go.transform.SetParent(root, false);
            script.InitElement(element);
        }

        /// <summary>
        /// 创建玩法触发区域.
        /// </summary>
        /// <param name="areas">Areas.玩法触发区域.</param>
        /// <param name="root">动态的棋盘根节点</param>
        void CreateAreas(ISectionArea[] areas, Transform root)
        {
            for (int i = 0; i < areas.Length; i++)
            {
                // As with elements, areas are created asynchronously, one coroutine each.
                CoroutineUtil.StartMonoCoroutine(CoCreateArea(areas[i], root));
            }
        }

        IEnumerator CoCreateArea(ISectionArea area, Transform root)
        {
            string prefabPath = null;

            switch (area.AreaType)
            {
                // MagnetismEffectivity areas use the Common/Area0 prefab.
                case SectionAreaType.MagnetismEffectivity:
                    prefabPath = "Common/Area0";
                    break;
                default:
                    break;
            }

            ResourceRequest request = Resources.LoadAsync<GameObject>(prefabPath);
            yield return request;

            GameObject go = UnityEngine.Object.Instantiate(request.asset as GameObject);
            go.transform.SetParent(root, false);

            // The area gets its data after parenting, and the controller is then notified once for
            // each area created.
            go.AddComponent<SectionArea>().InitArea(area);

            // HINT 重要。创建成功区域解除覆盖区域计数，以通关。
            BattleController.Instance.NotifySpecialAreaCreate();
        }

        /// <summary>
        /// 获得当前关卡的前缀字母，用于读取.
        /// </summary>
        /// <param name="mapId"></param>
        /// <returns></returns>
        string GetMapSpecialPrefabPrefix(int mapId)
        {
            // Word prefixes exist only for maps 0 to 7; any other id returns an empty string.
            switch (mapId)
            {
                case 0:
                    return "Zero";
                case 1:
                    return "One";
                case 2:
                    return "Two";
                case 3:
                    return "Three";
                case 4:
                    return "Four";
                case 5:
                    return "Five";
                case 6:
                    return "Six";
                case 7:
                    return "Seven";
                default:
                    return string.Empty;
            }
        }

		/// <summary>
		/// 保存特殊的StaticID
		/// </summary>
		private static readonly int[] specialSectionIds = new int[]{113, 602, 303, 314, 106, 211, 410, 507, 509, 603, 611, 614, 702, 805, 809, 811, 604, 705, 210, 208, 407};
        
        //判断当前关卡的关卡里是否有特殊磁场域
        public static readonly Dictionary<int, bool> sectionMagnetismAreaDic = new Dictionary<int, bool>
            {
                {113, false },{602, true },{208, false },{303, false },{314, false },{106, false },{211, true },{410, false },{507, true },{509, false },{603, false },{611, false },{614, false },{702, false },{805, false },{809, false },{811, false },{604, false },{705, false },{210, true },{407, false }
            };



    }
}
