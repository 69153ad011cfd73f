/*
 * Builds the opened-windows and help drop-down menus; a null culture and a false editor flag are
 * the defaults.
 */
using System.Globalization;
using Lorvino.Pitch.Utils.UI;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchDropDownMenuProvider
    {
        PitchOpenedLorvinoWindowsDropDownMenu CreateOpenLorvinoWindowsMenu(CultureInfo cultureInfo = null, bool isInsideTheEditor = false);

        PitchDropDownHelpMenu CreateHelpMenu(CultureInfo cultureInfo = null);
    }
}
