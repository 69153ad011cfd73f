/*
 * Creates message boxes to be set up with With… calls, then awaited.
 */
using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IFluentMessageBoxFactory
    {
        IFluentMessageBox Create(I18nString message, I18nString title);
    }
}
