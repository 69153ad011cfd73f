using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.Models.TemplateUpdate
{
    /// <summary>
    /// Provides the dialog result: update-action chosen by the user
    /// </summary>
    public class PitchTemplateDialogResult : DialogResult
    {
        /// <summary>
        /// The dialog sets this after construction.
        /// </summary>
        public PitchTemplateDialogUserAction Action { get; set; }
    }
}
