using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The main window's view model.
    /// </summary>
    public interface IMainShellViewModel : IScreen, IDisposable
    {
        /// <summary>
        /// True while the home screen of a signed-in user is shown.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Runs once the main window has been shown.
        /// </summary>
        void AfterStartup();

        /// <summary>
        /// Handles data (a link) forwarded by a second start of the application.
        /// </summary>
        Task AcceptStringDataAsync(string stringData);

        bool IsAnyFileDroppableCurrently(IEnumerable<string> files);

        Task FilesDroppedAsync(IEnumerable<string> files);
    }
}
