/*
 * Holds one key string, which DropDownItem.shortcutWin uses as a shortcut.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class DropDownShortcut
	{
		public string key;
	}
}
