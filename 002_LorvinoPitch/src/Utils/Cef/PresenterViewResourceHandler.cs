/*
 * Routes the presenter view's CEF resource requests to PresenterViewLoader, which is the only
 * handler in its list. It filters any request that the loader processes and that is not valid for
 * online use. It forwards descriptor changes to the loader, ignores opening-mode changes and never
 * raises file dialog requests.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using Xilium.CefGlue;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// CEF resource handler for the Presenter view
    /// </summary>
    public class PresenterViewResourceHandler : BaseCefResourceHandler, IPresenterViewResourceHandler
    {
        private readonly IPresenterViewLoader presenterViewLoader;

        public PresenterViewResourceHandler(IPresenterViewLoader presenterViewLoader)
        {
            this.presenterViewLoader = presenterViewLoader;
        }

        /// <summary>
        /// A new array is built on each access, and it always holds just the presenter loader.
        /// </summary>
        protected override IResourceHandler[] OrderedResourceHandlers => new IResourceHandler[] { presenterViewLoader };

        /// <summary>
        /// The clone shares the same loader instance and does not get a new one.
        /// </summary>
        public CefResourceHandler Clone() => new PresenterViewResourceHandler(this.presenterViewLoader);

        public bool IsFilteringRequest(CefRequest request)
        {
            // True only when some handler both rejects the URL for online operation and processes
            // the request. Because the loader rejects every URL, this reduces to whether the
            // loader processes the request.
            return OrderedResourceHandlers.Any(handler => !handler.IsUrlValidForOnlineOperation(request.Url) && handler.IsProcessingRequest(request));
        }

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
            // do nothing, just used to implement interface
        }

        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            // Apply forwards the descriptor to each handler, so the loader resolves later requests
            // against it.
            OrderedResourceHandlers.Apply(resourceHandler => resourceHandler.SetLorvinoDescriptor(lorvinoDescriptor));
        }

        /// <summary>
        /// An empty observable completes without ever emitting, so subscribers never receive a file
        /// dialog request from the presenter view.
        /// </summary>
        public override IObservable<FileDialogInformation> FileDialogRequested { get; } = Observable.Empty<FileDialogInformation>();

        /// <summary>
        /// Explicit interface members that forward to the base implementation, so the interface and
        /// the base class report the same processing state and disposal signal.
        /// </summary>
        bool ICefResourceHandler.IsProcessing => base.IsProcessing;
        void ICefResourceHandler.SignalDisposeRequested() => base.SignalDisposeRequested();
    }
}
