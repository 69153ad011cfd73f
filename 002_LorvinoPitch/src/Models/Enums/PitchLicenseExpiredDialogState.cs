/*
 * Offline aliases Default, so both are 0, compare equal and cannot be told apart at run time.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchLicenseExpiredDialogState
    {
        Default,
        Online,
        Upgrade,
        Offline = Default
    }
}
