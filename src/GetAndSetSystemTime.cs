using System;

namespace ZalleDor
{
    public static class GetAndSetSystemTime
    {
        /// <summary>
        /// The current UTC time to the second, the clock the log's dates and times are kept in.
        /// </summary>
        public static DateTime GetCurrentSystemDateAndTimeFormatted()
        {
            DateTime now = DateTime.UtcNow;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }
    }
}
