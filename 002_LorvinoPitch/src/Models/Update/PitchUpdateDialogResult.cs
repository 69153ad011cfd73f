using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Pitch.Models.Update
{
    /// <summary>
    /// Provides the dialog result: update-action chosen by the user
    /// </summary>
    public class PitchUpdateDialogResult : DialogResult
    {
        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        public PitchUpdateUserInteractions Interaction { get; }
    
        public PitchUpdateDialogResult(PitchUpdateUserInteractions interaction)
        {
            Interaction = interaction;
        }
    }
}
