/*
 * Expiry buckets; FewDays is 0, so an unset value reads as FewDays.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchExpirationStatus
    {
        FewDays,
        OneDay,
        LessThanOneDay
    }
}
