using JalleRio.Windows.Core.Models.Dialog;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// The button a message box was closed with.
    /// </summary>
    public class MessageBoxResult : DialogResult
    {
        /// <summary>
        /// The text of the chosen button; null when the box was closed without a button.
        /// </summary>
        public string SelectedButtonText { get; set; }

        /// <summary>
        /// True when the default button was chosen.
        /// </summary>
        public bool IsDefaultSelected { get; set; }

        /// <summary>
        /// True when the cancel button was chosen or the box was closed without a button.
        /// </summary>
        public bool IsCancelSelected { get; set; }
    }
}
