using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// A button of a message box. Pressing the default button is what Enter does, pressing the
    /// cancel button what Escape and closing the box do.
    /// </summary>
    public class MessageBoxButton
    {
        public MessageBoxButton(I18nString text, bool isDefault, bool isCancel, bool isAccent)
        {
            Text = text;
            IsDefault = isDefault;
            IsCancel = isCancel;
        }

        public I18nString Text { get; }

        public bool IsDefault { get; }

        public bool IsCancel { get; }

        /// <summary>
        /// Placed on the left side of the button row instead of the right.
        /// </summary>
        public bool DockLeft { get; set; }

        /// <summary>
        /// The UI automation id of the button; the text is used when null.
        /// </summary>
        public string CustomAutomationId { get; set; }
    }
}
