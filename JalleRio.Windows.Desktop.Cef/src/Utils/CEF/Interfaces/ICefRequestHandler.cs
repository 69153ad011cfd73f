using System;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Decides for a browser which requests the program answers, and with which resource handler.
    /// </summary>
    public interface ICefRequestHandler
    {
        /// <summary>
        /// The presentation the browser shows; passed on to the resource handlers.
        /// </summary>
        LorvinoDescriptor LorvinoDescriptor { get; set; }

        IObservable<FileDialogInformation> FileDialogRequested { get; }

        void SetOpeningMode(LorvinoOpeningMode openingMode);

        /// <summary>
        /// Stops the requests in progress because the browser goes away.
        /// </summary>
        void SignalDisposeRequested();
    }
}
