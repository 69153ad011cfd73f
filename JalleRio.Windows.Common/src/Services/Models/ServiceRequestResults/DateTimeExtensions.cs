using System;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The current time in Budapest, the time zone the backend keeps its times in.
        /// </summary>
        public static DateTime NowBudapestLocalTime()
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, BudapestTimeZoneExtensions.BudapestTimeZone);
        }
    }
}
