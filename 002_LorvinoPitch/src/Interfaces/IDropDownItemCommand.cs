/*
 * A WPF command that also carries a menu item ID and a disabled flag.
 */
using System.Windows.Input;

namespace Lorvino.Pitch.Interfaces
{
    public interface IDropDownItemCommand : ICommand
    {
        string MenuItemId { get; set; }

        bool IsDisabled { get; set; }
    }
}
