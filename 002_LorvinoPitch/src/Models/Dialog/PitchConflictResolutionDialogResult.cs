/*
 * Dialog result that carries the conflict resolution strategy the user chose.
 */
using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.Models.Dialog
{
    public class PitchConflictResolutionDialogResult : DialogResult
    {
        public PitchConflictResolutionStrategy UserAction { get; set; }
    }
}
