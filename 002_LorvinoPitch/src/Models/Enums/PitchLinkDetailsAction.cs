/*
 * Link details outcome; LinkGenerated, not Cancel, is 0 and the default.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchLinkDetailsAction
    {
        LinkGenerated,
        LinkUpdated,
        Cancel
    }
}
