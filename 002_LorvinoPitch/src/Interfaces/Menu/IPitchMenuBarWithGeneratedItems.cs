/*
 * A menu bar that also takes generated drop-down menu definitions through UpdateGeneratedItems.
 */
using Lorvino.Pitch.Utils.Cef.Generated;

namespace Lorvino.Pitch.Interfaces.Menu
{
    public interface IPitchMenuBarWithGeneratedItems : IPitchMenuBar
    {
        void UpdateGeneratedItems(DropDownMenu[] menus);
    }
}
