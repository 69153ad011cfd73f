/*
 * Dialog result holding the action the user picked for a revocable link, together with that link.
 */
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.Models.Dialog
{
    public class PitchLinkDetailsDialogResult : DialogResult
    {
        public PitchLinkDetailsAction UserAction { get; set; }

        public PitchRevocableLink Link { get; set; }
    }
}
