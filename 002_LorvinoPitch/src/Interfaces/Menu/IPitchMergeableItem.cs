/*
 * Shared identity and position for menus and menu items; a double Position allows values between
 * neighbors, such as 1.5 between 1 and 2.
 */
namespace Lorvino.Pitch.Interfaces.Menu
{
    public interface IPitchMergeableItem
    {
        string Id { get; }
        double Position { get; }
    }
}
