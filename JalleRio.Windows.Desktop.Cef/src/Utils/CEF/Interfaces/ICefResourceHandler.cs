using System;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// The resource handler a browser's request handler asks for each request; a clone answers one request.
    /// </summary>
    public interface ICefResourceHandler
    {
        /// <summary>
        /// True while a request is being answered.
        /// </summary>
        bool IsProcessing { get; }

        IObservable<FileDialogInformation> FileDialogRequested { get; }

        /// <summary>
        /// Stops the requests in progress, in this handler and its clones, because the browser goes away.
        /// </summary>
        void SignalDisposeRequested();

        /// <summary>
        /// True when the program answers the request; false lets the browser load it from the network.
        /// </summary>
        bool IsFilteringRequest(CefRequest request);

        /// <summary>
        /// A fresh handler for one request, sharing this one's handlers and dispose signal.
        /// </summary>
        CefResourceHandler Clone();

        void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);

        void SetOpeningMode(LorvinoOpeningMode openingMode);
    }
}
