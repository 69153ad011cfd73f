using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The button Escape and closing the box press.
    /// </summary>
    public class CancelMessageBoxButton : MessageBoxButton
    {
        public CancelMessageBoxButton(I18nString text)
            : base(text, false, true, false)
        {
        }
    }
}
