/*
 * Plain data holder for a drop-down menu and its item array.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class DropDownMenu
	{
		public string text;
		public DropDownItem[] items;
		public bool? itemsDisabled;
		public string desktopMenuBarId;
	}
}
