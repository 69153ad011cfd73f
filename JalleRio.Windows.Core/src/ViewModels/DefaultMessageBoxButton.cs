using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The accented button Enter presses.
    /// </summary>
    public class DefaultMessageBoxButton : MessageBoxButton
    {
        public DefaultMessageBoxButton(I18nString text)
            : base(text, true, false, true)
        {
        }
    }
}
