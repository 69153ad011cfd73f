using System;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Gives the browser a clone of the resource handler for each request the program answers;
    /// the other requests go to the network.
    /// </summary>
    public abstract class BaseCefRequestHandler : CefRequestHandler, ICefRequestHandler
    {
        private readonly ICefResourceHandler resourceHandler;
        private LorvinoDescriptor lorvinoDescriptor;

        protected BaseCefRequestHandler(ICefResourceHandler resourceHandler)
        {
            this.resourceHandler = resourceHandler;
        }

        public LorvinoDescriptor LorvinoDescriptor
        {
            get => lorvinoDescriptor;
            set
            {
                lorvinoDescriptor = value;
                resourceHandler.SetLorvinoDescriptor(value);
            }
        }

        public IObservable<FileDialogInformation> FileDialogRequested => resourceHandler.FileDialogRequested;

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
            resourceHandler.SetOpeningMode(openingMode);
        }

        public void SignalDisposeRequested()
        {
            resourceHandler.SignalDisposeRequested();
        }

        /// <summary>
        /// A clone of the resource handler for a request the program answers; null lets the browser load it.
        /// </summary>
        protected override CefResourceHandler GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return resourceHandler.IsFilteringRequest(request) ? resourceHandler.Clone() : null;
        }
    }
}
