/*
 * Upsell dialog outcome; Close is 0 and the default.
 */
namespace Lorvino.Pitch.Models
{
    public enum PitchUpsellDialogUserAction
    {
        Close,
        Upgrade
    }
}
