using System;

namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 日期时间转换工具类
    /// </summary>
    public static class DateTimeUtils
    {
        #region 一周中的时间转换方法

        /// <summary>
        /// Process-wide setting shared by all threads and not synchronized.
        /// </summary>
        private static DayOfWeek _firstWeekDay = DayOfWeek.Sunday;

        /// <summary>
        /// 设置一周中第一天的时间，未设置则默认周日。
        /// </summary>
        /// <param name="dayOfWeek"></param>
        public static void SetFirstWeekDay(DayOfWeek dayOfWeek)
        {
            _firstWeekDay = dayOfWeek;
        }

        /// <summary>
        /// 根据指定时间获取当前时间在本周是第几天。
        /// </summary>
        /// <param name="date">指定时间</param>
        /// <returns>返回天数（0为第一天）</returns>
        public static int GetAppFirstDayOffset(DateTime date)
        {
            // Adding 7 keeps the value non-negative before the modulo. Example: first day
            // Monday(1), date Sunday(0) gives (0-1+7)%7 = 6.
            return (((int)date.DayOfWeek) - ((int)_firstWeekDay) + 7) % 7;
        }

        /// <summary>
        /// Start of the current week at midnight local time; the week starts on the configured
        /// first day.
        /// </summary>
        public static DateTime GetAppFirstDayOfWeek()
        {
            var today = DateTime.Today;
            var appFirstDayOffset = GetAppFirstDayOffset(today);
            return today.AddDays(-appFirstDayOffset);
        }
        #endregion

        #region 时区转换

        /// <summary>
        /// 将时间转换为UTC时间
        /// </summary>
        /// <param name="dateTime">本地时间。</param>
        /// <returns></returns>
        public static DateTime ConvertToUtcTime(DateTime dateTime)
        {
            // A Kind of Unspecified is treated as local time; a Kind of Utc is returned unchanged.
            return dateTime.ToUniversalTime();
        }

        /// <summary>
        /// 将带时区的时间转换为UTC时间
        /// </summary>
        /// <param name="dateTimeOffset">带时区的时间。</param>
        /// <returns></returns>
        public static DateTimeOffset ConvertToUtcTime(DateTimeOffset dateTimeOffset)
        {
            return dateTimeOffset.ToUniversalTime();
        }

        /// <summary>
        ///  将带时区的时间转换为本地时间
        /// </summary>
        /// <param name="dateTimeOffset">任意时区的带时区时间。</param>
        /// <returns></returns>
        public static DateTime ConvertToLocalTime(DateTimeOffset dateTimeOffset)
        {
            return dateTimeOffset.LocalDateTime;
        }

        /// <summary>
        /// 将时间转换为本地时间
        /// </summary>
        /// <param name="dateTime">任意时区的时间。</param>
        /// <returns></returns>
        public static DateTime ConvertToLocalTime(DateTime dateTime)
        {
            // A Kind of Unspecified is treated as UTC; a Kind of Local is returned unchanged.
            return dateTime.ToLocalTime();
        }

        /// <summary>
        /// 获取当前本地时间。
        /// </summary>
        /// <returns></returns>
        public static DateTime CurrentDateTime()
        {
            return DateTime.Now;
        }

        #endregion


    }
}
