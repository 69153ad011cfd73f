using System;
using System.Globalization;
using System.Reactive.Linq;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// The user interface is shown in Windows' display language, taken when the program starts.
    /// The program offers no language choice and Windows applies a new display language only at
    /// the next sign-in, so the culture does not change while the program runs.
    /// </summary>
    public class LocalizationManager : ILocalizationManager
    {
        public IObservable<CultureInfo> CultureChanged { get; } = Observable.Never<CultureInfo>();

        public CultureInfo CurrentUICulture { get; } = CultureInfo.CurrentUICulture;
    }
}
