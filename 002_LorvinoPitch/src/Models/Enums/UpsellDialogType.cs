/*
 * Upsell dialog kinds numbered 0 to 3; LiveLorvino is the default.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum UpsellDialogType
    {
        LiveLorvino,
        Commenting,
        Analytics,
        PremiumFeature
    }
}
