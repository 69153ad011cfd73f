/*
 * Dialog result that adds one settable flag, IsUpgradeChosen, to DialogResult.
 */
using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.Models.Dialog
{
    public class PitchUpsellDialogResult : DialogResult
    {
        public bool IsUpgradeChosen { get; set; }
    }
}
