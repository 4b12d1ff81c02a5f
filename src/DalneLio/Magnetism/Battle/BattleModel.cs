/*
 * Holds the loaded map and section tables and the rules for moving through them. The constructor
 * groups section configs by map. The static checks read those tables together with PlayerModel's
 * newest day and night section, star total and newest map to decide what is open. After a pass,
 * SaveSectionPass first updates the best-star and best-score records. It then may move the newest
 * section forward through GetHardNextSectionId and the day or night check. Throughout, a map index
 * is derived as id / 100 - 1 and progress within a map is read from id % 100.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 玩家数据模型 主要是地图、关卡数据
    /// </summary>
    public class BattleModel
    {
        private static BattleModel instance;

        /// <summary>
        /// Section lists are indexed by MapID, so every section's MapID must lie between 0 and
        /// Maps.Length - 1, and a repeated section ID throws in Dictionary.Add. Sections enter each
        /// list in load order, and IsMapUnlock treats the last one as the map's final section.
        /// </summary>
        private BattleModel()
        {
            //读取关卡配置信息
            Maps = StorageDataUtil.LoadConfigs<MapConfigData>();
            //初始化关卡列表
            SectionLists = new List<SectionConfigData>[Maps.Length];
            for (int i = 0; i < SectionLists.Length; i++)
            {
                SectionLists[i] = new List<SectionConfigData>();
            }
            SectionConfigData[] sectionDatas = StorageDataUtil.LoadConfigs<SectionConfigData>();
            SectionMapDic = new Dictionary<int, int>();
            SectionConfigDic = new Dictionary<int, SectionConfigData>();
            for (int i = 0; i < sectionDatas.Length; i++)
            {
                SectionMapDic.Add(sectionDatas[i].ID, sectionDatas[i].MapID);
                SectionConfigDic.Add(sectionDatas[i].ID, sectionDatas[i]);
                SectionLists[sectionDatas[i].MapID].Add(sectionDatas[i]);
            }
            DefaultPhysicConfig = AndroidProperty.SetAndroidPhysicConfig(1.5f);
            
        }

        /// <summary>
        /// This is a mutable static. IsMapUnlock flags every map index at or above ShowMapNum - 1
        /// (8 with this value) as the last map.
        /// </summary>
        public static int ShowMapNum = 9;

        public static void InitBattleModel()
        {
            // Rebuilds the tables from the configs even if an instance already exists, whereas
            // Instance builds one only on first use.
            instance = new BattleModel();
        }

        /// <summary>
        /// 单例实例
        /// </summary>
        public static BattleModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BattleModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// 所有区域信息
        /// </summary>
        public MapConfigData[] Maps { get; set; }

        /// <summary>
        /// 所有关卡信息
        /// </summary>
        public List<SectionConfigData> [] SectionLists { get; set; }

        /// <summary>
        /// 所有关卡信息字典
        /// </summary>
        public Dictionary<int, SectionConfigData> SectionConfigDic { get; set; }

        /// <summary>
        /// 所有关卡对应区域
        /// </summary>
        public Dictionary<int, int> SectionMapDic { get; set; }

        /// <summary>
        /// 默认物理参数
        /// </summary>
        public PhysicConfigData DefaultPhysicConfig { get; set; }

        /// <summary>
        /// A play mode other than Day or Night leaves every section open. For example, in Day with
        /// NewDaySection 305, section 305 is open and 306 is not.
        /// </summary>
        public static bool IsSectionUnlock(int targetSectionId)
        {
            var result = true;

            switch (BattleManager.Instance.CurrentPlayMode)
            {
                case PlayMode.Day:
                    if (targetSectionId > PlayerModel.Instance.NewDaySection)
                        result = false;
                    break;
                case PlayMode.Night:
                    if (targetSectionId > PlayerModel.Instance.NewNightSection)
                        result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The return value says whether the map counts as reachable, while isUnlock says whether
        /// the previous map's final section has been reached. isLastMap depends only on targetMapId
        /// and ShowMapNum.
        /// </summary>
        public static bool IsMapUnlock(int targetMapId, out bool isUnlock, out bool isLastMap) 
        {
            var result = true;
            isUnlock = false;
            if (targetMapId >= ShowMapNum - 1)
            {
                isLastMap = true;
            }
            else
            {
                isLastMap = false;
            }
            switch (BattleManager.Instance.CurrentPlayMode)
            {
                //需要解锁关卡的模式
                case PlayMode.Day:
                    // Map 0 is open from the start, whatever the star total.
                    if (targetMapId == 0)
                    {
                        isUnlock = true;
                        return result;
                    }

                    // The check compares against the ID of the last entry in the previous map's
                    // list, so it relies on that list's load order. Separately, result turns false
                    // only when the star total is below the map's UnlockStar and the newest map is
                    // still before the target; either condition alone keeps it true.
                    if (PlayerModel.Instance.NewDaySection >= Instance.SectionLists[targetMapId - 1][Instance.SectionLists[targetMapId - 1].Count - 1].ID)
                    {
                        isUnlock = true;
                    }
                    else
                    {
                        isUnlock = false;
                    }

                    //判断新地图是否锁着
                    if (PlayerModel.Instance.StarNum < Instance.Maps[targetMapId].UnlockStar && PlayerModel.Instance.NewSectionMap < targetMapId)
                    {
                        //设置为地图未解锁
                        result = false;
                    }
                    break;

                //不需要解锁关卡的模式
                case PlayMode.Night:
                    // Night maps are limited only while the newest map is not the last one. The
                    // map of the newest day section is stepped back one map when that section's id
                    // % 100 equals its list's last index, and two otherwise. For example, with 15
                    // sections in that map, an id ending in 14 steps back one and one ending in 09
                    // steps back two. Targets beyond the result are closed, and a negative result
                    // closes all of them. Both newest ids must be keys of SectionMapDic or the
                    // lookup throws.
                    if (PlayerModel.Instance.NewSectionMap < Instance.Maps.Length - 1)
                    {
                        int daySectionMap = Instance.SectionMapDic[PlayerModel.Instance.NewDaySection];
                        int mapList = Instance.SectionLists[daySectionMap].Count - 1;
                        int nightSectionMap = Instance.SectionMapDic[PlayerModel.Instance.NewNightSection];
                        if (PlayerModel.Instance.NewDaySection % 100 == mapList)
                        {
                             daySectionMap -= 1;
                        }
                        else
                        {
                             daySectionMap -= 2;
                        }
                        if (daySectionMap < 0)
                        {
                            result = false;
                        }
                        else
                        {
                            // In Night mode isUnlock is only ever false, and the return value
                            // carries the answer.
                            if (targetMapId > daySectionMap)
                            {
                                result = false;
                                isUnlock = false;
                            }
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// 判断能否解锁下一个超大关卡 
        /// 参数1--返回 所需星数=default
        /// 参数2--返回 所需砖石数=default
        /// </summary>
        /// <returns></returns>
        public bool CanNextMapUnlockDayModel(int currentSectionId, 
            out int unlockNextMapStar,out int unlockNextMapDiamond)
        {
            bool result = true;
            // The out values stay 0 unless the block comes from too few stars.
            unlockNextMapStar = 0;
            unlockNextMapDiamond = 0;
            
            // Ids from 814 up take a separate path: event ids may go on until the last event
            // chapter, and any other id there cannot advance.
            if (currentSectionId >= 814)
            {
               //Is activity section
               if (ActivitySectionDataConfig.IsActivitySection(currentSectionId))
               {
                    result = !ActivitySectionDataConfig.IsLastSection(currentSectionId);
               }
               else
               {
                    result = false;
               }
            }
            else
            {
                // For example, 313 gives 314 and map index 2, while 314 gives 400 and map index 3.
                int newsectionId = GetHardNextSectionId(currentSectionId);//下一关
                int mapIndex = newsectionId / 100 - 1;//下一关的地图index   newsectionid 901,map -8
                
                //---上次解锁超大关
                if (mapIndex > PlayerModel.Instance.NewSectionMap)
                {
                    // Only entering a map beyond the newest reached one needs the star check. The
                    // star total is recomputed first so it includes the latest records, and
                    // mapIndex must lie within Maps.
                    PlayerModel.Instance.UpdateStarNum();

                    if (PlayerModel.Instance.StarNum < Instance.Maps[mapIndex].UnlockStar)
                    {
                        result = false;
                        // The blocking map's UnlockStar and UnlockMoney are returned together.
                        unlockNextMapStar = Instance.Maps[mapIndex].UnlockStar;
                        unlockNextMapDiamond = Instance.Maps[mapIndex].UnlockMoney;
                    } 
                }
            }
            return result;
        }

        /// <summary>
        /// 判断下一个是否可以打（夜晚模式）
        /// </summary>
        public bool CanNextMapUnlockNightModel(int currentSectionId)
        {
             bool result = true;

             // Every id from 814 up returns false, not only event ids.
             if (currentSectionId >= 814)
             {
                 //活动关卡夜晚模式都不解锁
                 result = false;
             }
             else
             {
                 // Until day progress reaches 814, night is held back to the next section's
                 // hundred plus 114. For example, current 305 gives next 306, and 300 + 114 = 414,
                 // so NewDaySection must be at least 414. Once day progress reaches 814 this limit
                 // no longer applies.
                 if (PlayerModel.Instance.NewDaySection < 814)
                 {
                     int sectionId = GetHardNextSectionId(currentSectionId);

                     if (sectionId / 100 * 100 + 114 > PlayerModel.Instance.NewDaySection)
                     {
                         result = false;
                     }
                 }
                 else
                 {
                     result = true;
                 }
             }
             return result;
        }

        /// <summary>
        /// 保存指定关卡的分数
        /// </summary>
        public void SaveSectionPass(int sectionId, int starNum, int score, SectionMode sectionMode, PlayMode playMode)
        {
            //第一步:刷新玩家存储的星星信息
            RefreshPlayerBestStarAndScoreRecord(sectionId, starNum, score, sectionMode, playMode);

            //第二步:更新玩家当前所在关卡,即newsectionid、newcid
            RefreshNewSectionIfNeeded(sectionId, playMode);
        }

        //更新玩家最佳关卡星数和成绩
        private void RefreshPlayerBestStarAndScoreRecord(int sectionId, int starNum, int score,  
            SectionMode sectionMode, PlayMode playMode)
        {
            // Stars only ever rise, so a lower or equal count leaves the record unchanged. The
            // score record keeps the smaller value in TimeLimit and the larger in PowerLimit. For
            // example, a stored time of 30 and a new 25 stores 25, while a stored power of 40 and
            // a new 35 keeps 40. Sections of any other mode get no score record.
            switch (playMode)
            {
                //白天模式
                case PlayMode.Day:
                    if (PlayerModel.Instance.DayStarRecordDic.ContainsKey(sectionId))
                    {
                        if (PlayerModel.Instance.DayStarRecordDic[sectionId] < starNum)
                        {
                            PlayerModel.Instance.DayStarRecordDic[sectionId] = starNum;
                        }
                    }
                    else
                    {
                        PlayerModel.Instance.DayStarRecordDic.Add(sectionId, starNum);
                    }

                    //计时模式、残胆模式
                    if (PlayerModel.Instance.DayTimeRecordDic.ContainsKey(sectionId))
                    {
                        switch (sectionMode)
                        {
                            case SectionMode.TimeLimit:
                                if (PlayerModel.Instance.DayTimeRecordDic[sectionId] > score) //用时越少越好！
                                {
                                    PlayerModel.Instance.DayTimeRecordDic[sectionId] = score;
                                }
                                break;
                            case SectionMode.PowerLimit:
                                if (PlayerModel.Instance.DayTimeRecordDic[sectionId] < score) //残胆值越大越好！
                                {
                                    PlayerModel.Instance.DayTimeRecordDic[sectionId] = score;
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (sectionMode)
                        {
                            case SectionMode.TimeLimit:
                            case SectionMode.PowerLimit:
                                PlayerModel.Instance.DayTimeRecordDic.Add(sectionId, score);
                                break;
                        }
                    }
                    break;
                //夜晚模式
                case PlayMode.Night:
                    // Night applies the same rules as day to its own two dictionaries.
                    if (PlayerModel.Instance.NightStarRecordDic.ContainsKey(sectionId))
                    {
                        if (PlayerModel.Instance.NightStarRecordDic[sectionId] < starNum)
                        {
                            PlayerModel.Instance.NightStarRecordDic[sectionId] = starNum;
                        }
                    }
                    else
                    {
                        PlayerModel.Instance.NightStarRecordDic.Add(sectionId, starNum);
                    }

                    //计时模式、残胆模式
                    if (PlayerModel.Instance.NightTimeRecordDic.ContainsKey(sectionId))
                    {
                        switch (sectionMode)
                        {
                            case SectionMode.TimeLimit:
                                if (PlayerModel.Instance.NightTimeRecordDic[sectionId] > score) //用时越少越好！
                                {
                                    PlayerModel.Instance.NightTimeRecordDic[sectionId] = score;
                                }
                                break;
                            case SectionMode.PowerLimit:
                                if (PlayerModel.Instance.NightTimeRecordDic[sectionId] < score) //残胆值越大越好！
                                {
                                    PlayerModel.Instance.NightTimeRecordDic[sectionId] = score;
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (sectionMode)
                        {
                            case SectionMode.TimeLimit:
                            case SectionMode.PowerLimit:
                                PlayerModel.Instance.NightTimeRecordDic.Add(sectionId, score);
                                break;
                        }
                    }
                    break;
            }

            // The star total is recomputed and the model saved on every call, even when no record
            // changed.
            PlayerModel.Instance.UpdateStarNum();
            PlayerModel.Instance.SavePlayerModel();
        }

        //刷新新关卡信息
        private void RefreshNewSectionIfNeeded(int sectionId, PlayMode playMode)
        {
            // This runs after the records are saved, so the day unlock check sees this pass's
            // stars in the total.
            int hardNextSectionId = GetHardNextSectionId(sectionId);

            switch (playMode)
            {
                case PlayMode.Day:
                    int unlockNextMapStar, unlockNextMapDiamond;

                    // The newest section only moves forward, so replaying an earlier section
                    // leaves it unchanged. NewSectionMap follows as next / 100 - 1, so 400 gives
                    // map 3.
                    if (PlayerModel.Instance.NewDaySection < hardNextSectionId
                        && CanNextMapUnlockDayModel(sectionId, out unlockNextMapStar, out unlockNextMapDiamond))
                    {
                        PlayerModel.Instance.NewDaySection =  hardNextSectionId;
                        PlayerModel.Instance.NewSectionMap = hardNextSectionId / 100 - 1; //地图索引==大关-1
                        PlayerModel.Instance.SavePlayerModel();
                    }
                    break;

                case PlayMode.Night:
                    // Night progress stops once it reaches 814 and never moves back to a next id
                    // it has already passed.
                    if (PlayerModel.Instance.NewNightSection < hardNextSectionId
                        && PlayerModel.Instance.NewNightSection < 814
                        && Instance.CanNextMapUnlockNightModel(BattleManager.Instance.CurrentSection))
                    {
                        PlayerModel.Instance.NewNightSection = hardNextSectionId;
                        PlayerModel.Instance.SavePlayerModel();
                    }
                    break;
            }
        }

        /// <summary>
        /// 根据传递的id检查数据，拿到新的id
        /// </summary>
        public int GetHardNextSectionId(int nowid)
        {
                int id;

                // Positions 00 to 13 within a hundred step by one, and 14 or more jumps to the
                // next hundred. For example, 305 gives 306, 313 gives 314, and 314 gives 400.
                if (nowid % 100 < 14)
                {
                    id = nowid + 1;
                }
                else
                {
                    id = (nowid / 100 + 1) * 100;
                }
                return id;
        }
    }

}
