using System;
using System.Globalization;

namespace DalneLio
{
    /// <summary>
    /// The game's clock and its day: a day begins at the refresh hour given to InitTimeUtility
    /// (5 means 05:00), and the last day seen is kept in ES2.
    /// </summary>
    public class TimeUtility
    {
        private const string LastRefreshDayKey = "TIME_REFRESH_DAY_KEY";
        private const string DayFormat = "yyyy-MM-dd";

        private static TimeUtility instance;

        private readonly int refreshHour;

        private TimeUtility(int refreshHour)
        {
            this.refreshHour = refreshHour;
        }

        public static TimeUtility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimeUtility(0);
                }
                return instance;
            }
        }

        public static void InitTimeUtility(int refreshHour)
        {
            instance = new TimeUtility(refreshHour);
        }

        public static DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Calls refreshAction when a new day has begun since the last call (and on the very first
        /// call), then remembers the day.
        /// </summary>
        public void CheckTimeRefresh(Action refreshAction)
        {
            string today = Now().AddHours(-refreshHour).ToString(DayFormat, CultureInfo.InvariantCulture);
            if (ES2.Exists(LastRefreshDayKey) && string.CompareOrdinal(ES2.Load<string>(LastRefreshDayKey), today) >= 0)
            {
                return;
            }
            if (refreshAction != null)
            {
                refreshAction();
            }
            ES2.Save(today, LastRefreshDayKey);
        }
    }
}
