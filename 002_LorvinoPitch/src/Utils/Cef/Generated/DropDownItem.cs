/*
 * Plain data holder for one drop-down menu entry; nullable booleans let options stay unset.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class DropDownItem
	{
		public bool? isDivider;
		public string text;
		public string shortcutChar;
		public DropDownShortcut shortcutWin;
		public bool? disabled;
		public bool? sendKeyPressOnClick;
		public string id;
	}
}
