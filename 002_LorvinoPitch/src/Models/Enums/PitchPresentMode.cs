/*
 * Presentation mode; Present is 0 and the default.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchPresentMode
    {
        Present,
        PresenterView
    }
}
