/*
 * Placement of an additional menu item; Top is 0, so it is the default.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchAdditionalMenuItemPosition
    {
        Top,
        Bottom
    }
}
