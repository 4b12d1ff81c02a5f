/*
 * Tracks health recovery over real time, both while the game runs and across time spent away.
 * InitTimeController sets the interval and cap on the lazily created singleton, and it must run
 * before the static methods, which read those values and the instance. A running GameTimer covers
 * one interval, and its end event adds one health point. CheckRecoverHealth compares stored ES2
 * time stamps with the current time and grants one point for each whole interval missed.
 */
using System;
using ES2Library;
using UnityEngine;


namespace DalneLio.Magnetism
{
    /**
     * 时间管理类
     **/
    public class TimeManager
    {
        private static TimeManager instance;

        /**使用体力时保存的时间**/
        private const string UsePowerTimeTag = "UsePowerTimeTag";

        /**上次恢复时间 **/
        private const string LastRecoverPowerTimeTag = "LastRecoverPowerTimeTag";

        private static int RecoverPowerTime = 0;
        private static float ReciprocalRecoverPowerTime = 0;
        /**体力限制**/
        private static int HealthMax = 0;

        public GameTimer HealthGameTimer;

        public DateTime lastTime;
        public DateTime currentTimeUtil;
        public DateTime currentTimeSys;
        public DateTime lastRecoverPowerTime;


        //创建单例
        public static TimeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimeManager();
                }
                return instance;
            }
        }

        /**
         * 初始化 TimeManager
         * @param recoverTime 恢复体力时间 单位：分
         * @param healthLimit 体力限制
         *
         **/
        public void InitTimeController(int recoverTime, int healthLimit)
        {
            RecoverPowerTime = recoverTime;
            // This stores one interval's per-second fraction; a recoverTime of 5 gives 1/300, so a
            // seconds count multiplied by it yields a fraction of one interval.
            ReciprocalRecoverPowerTime = 1f / (RecoverPowerTime * 60);
            HealthMax = healthLimit;
            CheckRecoverHealth();
        }

        /**
         * 使用体力
         **/
        public static void StartCountTime()
        {
            if(instance == null)
            {
                return;
            }
            // The use time is saved on every call, even when a timer is already running and the
            // method returns early below.
            ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
            if (instance.HealthGameTimer != null)
            {
                return;
            }
            instance.HealthGameTimer = new GameTimer(RecoverPowerTime, GameTimer.TimeUnit.Minute, GameTimer.TimeUnit.Minute, GameTimer.TimeUnit.Minute);
			instance.HealthGameTimer.RealTime = true;
			instance.HealthGameTimer.EndEvent += instance.CountTimeEndEvent;
        }

        /**
         *获取体力
         **/
        public static float GetHealthRecoverRemainPercent()
        {
            // With no timer running, one is started only while health is below the configured
            // maximum; at full health the result is 0.
            if (instance.HealthGameTimer == null)
            {
                if (PlayerModel.Instance.CurrentHealth < GameConfigModel.Instance.HealthMax)
                {
                    StartCountTime();
                }
                else
                {
                  return 0;
                }
            }
            if (instance.HealthGameTimer != null)
            {
                return instance.HealthGameTimer.CurrentSeconds * ReciprocalRecoverPowerTime;
            }
            return 0;
        }



        /**
         * 倒计时结束事件
         */
        private void CountTimeEndEvent()
        {
            //恢复体力事件
            HealthGameTimer = null;
            // The timer was cleared just above, so the next StartCountTime builds a fresh one.
            // Health rises by exactly one, and the recovery time stamp that CheckRecoverHealth
            // measures from is saved.
            PlayerModel.Instance.CurrentHealth += 1;

            PlayerModel.Instance.SavePlayerModel();
            ES2.Save(TimeUtility.Now().ToString(), LastRecoverPowerTimeTag);
        }


        /**
         *系统时间检测
         * 1. 首先检测当前时间是否与使用能量时间相等，如果相等继续以下步骤，不相等保存当前时间到保存使用能量时间
         * 2. 检测当前恢复体力时间是否与currentTime恢复体力能量时间相等，如果相等继续以下步骤，不相等保存当前时间到保存恢复体力时间
         * 3. 检测离线时间是否超出体力恢复时间，根据离线时间增加对应的体力值
         **/
        public void CheckRecoverHealth()
        {
            // 使用体力时间 (小于当前使用的时间)不存在的时候 UsePowerTimeTag = 当前系统时间
            if (!ES2.Exists(UsePowerTimeTag))
            {
			    ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
                PlayerModel.Instance.CurrentHealth = HealthMax;
                PlayerModel.Instance.SavePlayerModel();
            }
            // 恢复上次恢复体力时间（小于当前使用的时间）
            if (!ES2.Exists(LastRecoverPowerTimeTag))
            {
			    ES2.Save(TimeUtility.Now().ToString(), LastRecoverPowerTimeTag);
            }
            lastTime = DateTime.Parse(ES2.Load(UsePowerTimeTag));
            lastRecoverPowerTime = DateTime.Parse(ES2.Load(LastRecoverPowerTimeTag));

            currentTimeUtil = TimeUtility.Now();

            // A stored time later than now, such as after the clock was moved back, is overwritten
            // with now in storage, but lastRecoverPowerTime keeps its loaded value for this call.
            if (lastTime > currentTimeUtil)
            {
                ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
            }
            if (lastRecoverPowerTime > currentTimeUtil)
            {
                ES2.Save(TimeUtility.Now().ToString(), LastRecoverPowerTimeTag);
            }

            currentTimeSys = DateTime.Now;

            TimeSpan timeDiffUtil = currentTimeUtil - lastRecoverPowerTime;
            TimeSpan timeDiffSys = currentTimeSys - lastRecoverPowerTime;
            int timeMinsUtil = (int)timeDiffUtil.TotalMinutes;
            int timeMinsSys = (int)timeDiffSys.TotalMinutes;

            // Health is granted only when both TimeUtility time and the device clock show more
            // than one interval since the last recovery; exactly one interval is not enough. With
            // a 5-minute interval and 23 minutes elapsed, 23/5 gives 4 points and the stored
            // recovery time moves forward by 20 minutes, so the 3 leftover minutes count toward
            // the next point.
            if (timeMinsUtil > RecoverPowerTime && timeMinsSys > RecoverPowerTime)
            {
                PlayerModel.Instance.CurrentHealth += timeMinsUtil / RecoverPowerTime;
                PlayerModel.Instance.SavePlayerModel();
                ES2.Save(lastRecoverPowerTime.AddMinutes((timeMinsUtil / RecoverPowerTime) * RecoverPowerTime).ToString(), LastRecoverPowerTimeTag);
            }
            ES2.Save(TimeUtility.Now().ToString(), UsePowerTimeTag);
            NotificationController.IsTimeInitOk = true;
        }
    }
}
