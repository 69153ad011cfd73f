using System;
using System.Globalization;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The language the user interface is shown in.
    /// </summary>
    public interface ILocalizationManager
    {
        /// <summary>
        /// Emits the new culture each time the user interface language changes.
        /// </summary>
        IObservable<CultureInfo> CultureChanged { get; }

        CultureInfo CurrentUICulture { get; }
    }
}
