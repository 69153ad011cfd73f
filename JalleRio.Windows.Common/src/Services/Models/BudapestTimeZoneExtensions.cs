using System;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// The backend writes its times (licence expiry, modification times) in Budapest local time.
    /// </summary>
    public static class BudapestTimeZoneExtensions
    {
        internal static readonly TimeZoneInfo BudapestTimeZone = FindBudapestTimeZone();

        /// <summary>
        /// Reads the value as a Budapest local time, whatever its Kind, and gives it in UTC. A time
        /// in the autumn hour that occurs twice is taken as winter time.
        /// </summary>
        public static DateTime FromBudapestTimeZoneToUtc(this DateTime budapestLocalTime)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(budapestLocalTime, DateTimeKind.Unspecified), BudapestTimeZone);
        }

        /// <summary>
        /// The system's zone (Windows or IANA id); where the system has neither, Central European
        /// Time with the EU summer-time rule.
        /// </summary>
        private static TimeZoneInfo FindBudapestTimeZone()
        {
            foreach (var id in new[] { "Central Europe Standard Time", "Europe/Budapest" })
            {
                try
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(id);
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }

            var summerTimeStart = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 5, DayOfWeek.Sunday);
            var summerTimeEnd = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 5, DayOfWeek.Sunday);
            var summerTime = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(
                DateTime.MinValue.Date, DateTime.MaxValue.Date, TimeSpan.FromHours(1), summerTimeStart, summerTimeEnd);

            return TimeZoneInfo.CreateCustomTimeZone("Europe/Budapest", TimeSpan.FromHours(1), "Budapest", "CET", "CEST", new[] { summerTime });
        }
    }
}
