/*
 * Dialog result telling whether the user confirmed deleting a link and whether analytics should be
 * disabled.
 */
namespace Lorvino.Pitch.Models.Dialog
{
    using JalleRio.Windows.Core.Models.Dialog;  

    // ReSharper disable once InconsistentNaming
    public class PitchDeleteLinkConfirmationResult : DialogResult
    {
        public bool IsDeleteConfirmed { get; set; }

        public bool DisableAnalytics { get; set; }
    }
}
