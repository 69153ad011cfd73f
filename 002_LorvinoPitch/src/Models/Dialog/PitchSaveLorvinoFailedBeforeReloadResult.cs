/*
 * Dialog result that adds one settable flag, IsRetrying, to DialogResult.
 */
using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.Models.Dialog
{
    public class PitchSaveLorvinoFailedBeforeReloadResult : DialogResult
    {
        public bool IsRetrying { get; set; }
    }
}
