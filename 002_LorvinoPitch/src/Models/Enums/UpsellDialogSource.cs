/*
 * Places an upsell dialog opens from; Dashboard (0) is the default.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum UpsellDialogSource
    {
        Dashboard,
        Editor,
        DetailsView,
        ShareViewLink
    }
}
