/*
 * Menu with a header and a fixed set of entries copied into its own collection. The parameterless
 * constructor leaves that collection for subclasses to assign.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lorvino.Pitch.Models
{
    public class SimpleDropDownMenu : BindableDropDownMenu<SimpleDropDownItem>
    {
        public SimpleDropDownMenu(string header, params IEnumerable<SimpleDropDownItem> menuItems)
        {
            Text = header;
            NativeMenuItems = new ObservableCollection<SimpleDropDownItem>(menuItems);
        }

        public SimpleDropDownMenu()
        {
        }
    }
}
