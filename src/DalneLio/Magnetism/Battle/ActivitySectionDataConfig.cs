/*
 * Holds hard-coded settings for the five event chapters as parallel static arrays, one entry per
 * chapter, and hands them out by chapter id. An id maps to its array index by taking it modulo
 * HallowmasBaseSectionId, so ids 10000 through 10004 read entries 0 through 4.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    //伪·数据表
    public class ActivitySectionDataConfig : MonoBehaviour
    {
        public const int HallowmasBaseSectionId = 10000;    

        /// <summary>
        /// 活动章节节点
        /// </summary>
        public static int[] HallowmasSectionIds = 
            {
                HallowmasBaseSectionId ,
                HallowmasBaseSectionId + 1 ,
                HallowmasBaseSectionId + 2 ,
                HallowmasBaseSectionId + 3 ,
                HallowmasBaseSectionId + 4 
            };

        /// <summary>
        /// All the arrays below share this indexing and must keep exactly one entry per id in
        /// HallowmasSectionIds.
        /// </summary>
        private static int[] MapIDs = new int[] { 0, 0, 0, 0, 0 };

        /// <summary>
        /// 活动章节解锁数量.
        /// </summary>
        private static int[] UnlockCounts = new int[] { 0, 0, 0, 0, 0 };

        /// <summary>
        /// 表示关卡的残胆
        /// </summary>
        private static int[] OriginPowers = new int[] { 0, 0, 0, 0, 0 };

        /// <summary>
        /// (活动)愤怒延时开始
        /// </summary>
        private static int[] DarkDelays = new int[] { 0, 0, 0, 0, 0 };

        /// <summary>
        /// 活动章节的玩法类型
        /// </summary>
        private static SectionMode[] Modes = new SectionMode[] 
            { 
                SectionMode.TimeLimit,SectionMode.TimeLimit,SectionMode.TimeLimit,
                SectionMode.TimeLimit,SectionMode.TimeLimit
            };

        /// <summary>
        /// 活动章节玩法参数
        /// </summary>
        private static int[][] ModeParamsS = new int[][]
            {
                /*  “限定时间”模式-默认时间、3星通过时间、2星通过时间；
                    “限定残胆”模式-默认残胆、2星通过残胆、1星通过残胆 */
                new int[] {20,30,60},
                new int[] {20,30,60},
                new int[] {25,40,60},
                new int[] {60,80,100},
                new int[] {20,30,60}
            };

        /// <summary>
        /// Each SECTION's magnetism area's position.
        /// 活动章节——磁体的出现位置
        /// </summary>
        private static bool[] MagnetismArea = new bool[] { false, false, false, false, true};

        public static bool IsActivitySection(int sectionId)
        {
            // Integer division makes every id from 10000 to 19999 count as an event id, while 814
            // or 20000 do not.
            return sectionId / HallowmasBaseSectionId == 1;
        }
        public static bool IsLastSection(int sectionId)
        {
            // GetUpperBound(0) is 4 for five ids, so only 10004 is the last chapter.
            return sectionId == HallowmasSectionIds[HallowmasSectionIds.GetUpperBound(0)];
        }
        /// <summary>
        /// 活动章节数据
        /// </summary>
        public static SectionConfigData GetConfigData(int sectionId)
        {
            // The index is the id modulo 10000, so 10003 gives 3. Ids whose remainder is above 4
            // throw IndexOutOfRangeException here and in HasMagnetismArea.
            return getConfigData(sectionId % HallowmasBaseSectionId);
        }
        public static bool HasMagnetismArea(int sectionId)
        {
            return MagnetismArea[sectionId % HallowmasBaseSectionId];
        }
        private static SectionConfigData getConfigData(int index)
        {
            // A new object is built on each call, but ModeParams refers to the same inner array
            // every time, so changes to it show up in later calls.
            SectionConfigData configData = new SectionConfigData()
            {
                ID = HallowmasSectionIds[index],
                MapID = MapIDs[index],
                UnlockCount = UnlockCounts[index],
                OriginPower = OriginPowers[index],
                DarkDelay = DarkDelays[index],
                Mode = Modes[index],
                ModeParams = ModeParamsS[index]
            };
            return configData;
        }
    }
}
