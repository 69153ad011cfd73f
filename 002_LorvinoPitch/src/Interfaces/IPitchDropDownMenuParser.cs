/*
 * Turns menu JSON data into an array of drop-down menus.
 */
using Lorvino.Pitch.Utils.Cef.Generated;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchDropDownMenuParser
    {
        DropDownMenu[] ParseInitialMenus(string jsonData);
    }
}
