/*
 * Keeps today's daily missions as a dictionary from mission ID to progress, where -1 marks a
 * claimed reward, and saves it with ES2 after every change. Mission templates load from config
 * when the instance is built. InitDailyMissionModel must run before progress is tracked, because
 * it replaces the singleton and fills the dictionary and ad counters. RefreshDailyMission rebuilds
 * the day's three missions. The Proceed methods advance progress, and GetMissionReward marks a
 * mission claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism.Menu
{
    /// <summary>
    /// 此类用于保存需要记录的每日任务信息,并且缓存配置到内存中
    /// 
    /// 具体保存基本数据用途及其方法
    /// for example : 
    ///     MissionShowedToday存储今日任务字典
    ///         Key为任务ID，Value为任务进度
    ///         -1  为        任务已拿奖励
    /// </summary>
    public class DailyMissionModel
    {
        //单例定义
        private static DailyMissionModel instance;
        /// <summary>
        /// Loads only the templates; MissionShowedToday stays null until InitDailyMissionModel
        /// assigns it.
        /// </summary>
        private DailyMissionModel()
        {
            MissionTemplates = StorageDataUtil.LoadConfigs<DailyMissionConfigData>();
        }
        /// <summary>
        /// Creates an instance on first access. InitDailyMissionModel later overwrites it, so any
        /// reference taken earlier keeps the old object.
        /// </summary>
        public static DailyMissionModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DailyMissionModel();
                }
                return instance;
            }
        }

        //今日任务完成进度 
        public const int MissionDoneFlag = -1;
        //今日任务数量（修改要注意）
        public const int ShowMissionNum = 3;


        /// <summary>
        /// Reading touches no storage, but every assignment writes the value to ES2 under
        /// AdsLookKey at once.
        /// </summary>
        public int AdsLookNum
        {
            get
            {
                return adsLookNum;
            }
            set
            {
                adsLookNum = value;

                //save local
                ES2.Save(adsLookNum, AdsLookKey);
            }
        }

        /// <summary>
        /// These three values are set only by InitDailyMissionModel. AdsHealthLimit is also the
        /// value AdsLookNum resets to.
        /// </summary>
        public int AdsHealthPayback { get; set; }
        public int AdsHealthLimit { get; set; }
        public int ResetDelayHour { get; set; }

        //数据保存键值
        //今日任务保存键值
        private const string MissionArrKey = "MissionArrKey";
        //广告观看总次数保存键值
        private const string AdsLookKey = "AdsLookKey";

        /// <summary>
        /// 每日任务记录字典
        /// </summary>
        public Dictionary<int, int> MissionShowedToday { get; set; }
        // game config
        public DailyMissionConfigData[] MissionTemplates { get; set; }

        private int adsLookNum;

         /// <summary>
        /// 初始化Model类
        /// </summary>
        /// <param name="adsHealthPayback"></param>
        /// <param name="adsHealthLimit"></param>
        /// <param name="resetDelayHour"></param>
        public static void InitDailyMissionModel(int adsHealthPayback, int adsHealthLimit, int resetDelayHour)
        {
            // Each call builds a fresh instance, dropping the previous dictionary and counters.
            instance = new DailyMissionModel();

            instance.AdsHealthPayback = adsHealthPayback;
            instance.AdsHealthLimit = adsHealthLimit;
            instance.ResetDelayHour = resetDelayHour;

            //文件数据是否存在
            if (ES2.Exists(MissionArrKey))
            {
                instance.MissionShowedToday = ES2.LoadDictionary<int, int>(MissionArrKey);
            }
            //生成数据空表
            else
            {
                instance.MissionShowedToday = new Dictionary<int, int>();
            }
            //广告浏览总次数
            if (ES2.Exists(AdsLookKey))
            {
                instance.adsLookNum = ES2.Load<int>(AdsLookKey);
            }
            //生成数据，并更新
            else
            {
                // On a first run the count starts at AdsHealthLimit. It is written to the backing
                // field, so nothing is saved until the property is next set.
                instance.adsLookNum = instance.AdsHealthLimit;
            }
        }
        /// <summary>
        /// 刷新今日任务
        /// </summary>
        public void RefreshDailyMission()
        {
            // Clearing first and then adding the fixed and random missions always leaves
            // ShowMissionNum entries, for example {0:0, 5:0, 7:0}. The ad count is then reset
            // through the property, which saves it.
            MissionShowedToday.Clear();

            AddFullWeightMission();
            AddLeftWeightMission();

            //保存【今日任务】数据
            ES2.Save(MissionShowedToday, MissionArrKey);
            //保存【广告浏览次数】
            this.AdsLookNum = this.AdsHealthLimit;
        }
        /// <summary>
        /// 添加100%完成概率任务
        /// </summary>
        void AddFullWeightMission()
        {
            //最终保底任务：观看广告(0)、分享游戏(5)
            MissionShowedToday.Add(0, 0);
            MissionShowedToday.Add(5, 0);
        }
        /// <summary>
        /// 添加概率完成任务
        /// </summary>
        void AddLeftWeightMission()
        {
            // Draws indexes from 0 to MissionTemplates.Length - 1 until the dictionary holds
            // ShowMissionNum entries. The drawn index is stored as the mission ID, and draws of 0,
            // 5 or an ID already present are redrawn.
            UnityEngine.Debug.LogError("-------AddLeftWeightMission------>");

            //保证最终抽取任务3个
            while (MissionShowedToday.Count < ShowMissionNum)
            { 
                int tempID = UnityEngine.Random.Range(0, MissionTemplates.Length);
                //首先去掉最终保底任务
                if (tempID == 0 || tempID == 5)
                {
                    continue;
                }

                if (!MissionShowedToday.ContainsKey(tempID))
                {
                    MissionShowedToday.Add(tempID, 0);
                }
            }
        }

        //观看广告加1
        public void ProceedWatchAds(int id)
        {
            // This method and the other single-ID Proceed wrappers all add 1 to the given ID. An
            // ID that is not among today's missions is ignored.
            UpdateProgressSelfIncrease(id);
        }
        //分享游戏加1
        public void ProceedShareGame(int id)
        {
            UpdateProgressSelfIncrease(id);
        }

        //完成剧情进度
        public void ProceedCompleteNewSection(int sectionID, int star, PlayMode model)
        {
            // Progress counts only when the cleared section equals the player's newest section in
            // that mode. Endless clears advance nothing.
            switch (model)
            {
                case PlayMode.Day:
                    if (sectionID.Equals(DalneLio.Magnetism.PlayerModel.Instance.NewDaySection))
                    {
                        this.ProceedNewSectionDay(star, DailyMissionType.CompleteDayNewSection);
                    }
                    break;
                case PlayMode.Night:
                    if (sectionID.Equals(DalneLio.Magnetism.PlayerModel.Instance.NewNightSection))
                    {
                        ProceedNewSectionDay(star, DailyMissionType.CompleteNightNewSection);
                    }
                    break;
                case PlayMode.Endless:
                    break;
                default:
                    break;
            }  
        }

        //完成剧情进度
        void ProceedNewSectionDay(int star, DailyMissionType type)
        {
            // Adds 1 to every mission of today whose template has the given type and whose
            // MissionParams[2] equals the star count exactly, skipping claimed missions. For
            // example, a template with MissionParams[2] = 3 counts only 3-star clears.
            Array.ForEach(this.MissionTemplates,
                (sender) =>
                {
                    int tempId;

                    if (this.MissionShowedToday.TryGetValue(sender.ID, out tempId))
                    {
                        if (sender.MissionType == type && star.Equals(sender.MissionParams[2]) && tempId != MissionDoneFlag)
                        {
                            // tempId is a local copy, so the dictionary changes, and is saved,
                            // only through UpdateMissionProgressTo.
                            this.UpdateMissionProgressTo(sender.ID, (tempId += 1));
                        }
                    }
                });
        }

        //完成全部自己只加
        public void ProceedCompleteAllMission(int id)
        {
            UpdateProgressSelfIncrease(id);
        }

        //完成进度自己加1
        public void ProceedFinishSections(int id)
        {
            UpdateProgressSelfIncrease(id);
        }

        /// <summary>
        /// 任务自己增加
        /// </summary>
        /// <param name="id"></param>
        /// <param name="progAdd"></param>
        void UpdateProgressSelfIncrease(int id, int progAdd = 1)
        {
            //取出值
            int temp;
            // Missing IDs and claimed (-1) entries stay as they are. Otherwise, for example,
            // progress 2 with the default step becomes 3 and is saved; progress is not capped at
            // the target.
            if (MissionShowedToday.TryGetValue(id, out temp))
            {
                if (temp != MissionDoneFlag)
                {
                    temp += progAdd;
                    UpdateMissionProgressTo(id, temp);
                }
            }
        }
        //将每日任务进度更新为指定进度
        void UpdateMissionProgressTo(int id, int prog)
        {
            //取出值
            int temp;
            // Sets progress rather than adding to it. It never adds a new key or overwrites -1,
            // and it saves the whole dictionary on each change.
            if (MissionShowedToday.TryGetValue(id, out temp))
            {
                if (temp != MissionDoneFlag)
                {
                    MissionShowedToday[id] = prog;
                    //保存本地
                    ES2.Save(MissionShowedToday, MissionArrKey);
                }
            }
        }
        
        /// <summary>
        /// 点击领取奖励
        /// </summary>
        /// <param name="id">点击的ID</param>
        public void GetMissionReward(int id)
        {
            // The indexer writes -1 even for an ID not in the dictionary, which adds it. It then
            // advances mission 3, which has an effect only if 3 is among today's missions and
            // unclaimed; when id is 3 it is already -1, so nothing changes.
            MissionShowedToday[id] = MissionDoneFlag;
            ES2.Save(MissionShowedToday, MissionArrKey);
            Instance.ProceedCompleteAllMission(3);
        }

        /// <summary>
        /// Uses each mission ID as an index into MissionTemplates and compares progress with
        /// MissionParams[1]. For example, progress 2 against a target of 2 returns true; claimed
        /// entries hold -1, which is below any non-negative target.
        /// </summary>
        public bool HasMissionFinished()
        {
            foreach (KeyValuePair<int, int> item in MissionShowedToday)
            {
                int temp = this.MissionTemplates[item.Key].MissionParams[1];
                if (item.Value >= temp)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when every entry is -1; an empty dictionary also returns true.
        /// </summary>
        public bool AreAllMissionRewarded()
        {
            foreach (KeyValuePair<int, int> item in MissionShowedToday)
            {
                int temp = this.MissionTemplates[item.Key].MissionParams[1];
                if (item.Value != MissionDoneFlag)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 引用配置文件
    /// </summary>
    public struct DailyMissionConfigData : IStorable
    {
        //数据模型
        public int ID { get; set; }
        public DailyMissionType MissionType { get; set; }
        public MultiLanguageString Content { get; set; }
        public int RandomWeight { get; set; }
        /// <summary>
        /// This model reads only index 1, the progress target, and index 2, the required star count
        /// for section missions.
        /// </summary>
        public int[] MissionParams { get; set; }


        //读取路径：Configs/DailyMissionConfigData.bytes?savelocation=resources
        public string LoadPath
        {
            get
            {
                return "Configs/DailyMissionConfigData.bytes?savelocation=resources";
            }
        }
        //保存路径;ConfigResourceSavePrefix + "Configs/DailyMissionConfigData.bytes";
        public string SavePath
        {
            get
            {
                return StorageDataUtil.ConfigResourceSavePrefix + "Configs/DailyMissionConfigData.bytes";
            }
        }
    }
}
