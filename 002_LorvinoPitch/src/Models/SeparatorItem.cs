/*
 * Drop-down entry that only draws a divider, with no command and empty text.
 */
namespace Lorvino.Pitch.Models
{
    public class SeparatorItem : SimpleDropDownItem
    {
        public SeparatorItem()
        {
            IsDivider = true;
        }
    }
}
