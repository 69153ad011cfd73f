/*
 * License dialog kind; None is 0 and therefore the default value.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchLicenseDialogType
    {
        None,
        Pro,
        Trial,
        Generic
    }
}
