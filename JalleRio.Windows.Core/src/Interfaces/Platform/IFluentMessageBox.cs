using System.Runtime.CompilerServices;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// A message box being set up; awaiting it shows the box and gives the user's answer.
    /// </summary>
    public interface IFluentMessageBox
    {
        IFluentMessageBox WithParent(WindowId parentWindowId);

        IFluentMessageBox WithImage(MessageBoxImage image);

        IFluentMessageBox WithButton(MessageBoxButton button);

        IFluentMessageBox WithDefaultButton(I18nString text);

        IFluentMessageBox WithCancelButton(I18nString text);

        /// <summary>
        /// Adds a cancel button with the standard text.
        /// </summary>
        IFluentMessageBox WithCancelButton(I18n i18n);

        TaskAwaiter<MessageBoxResult> GetAwaiter();
    }
}
