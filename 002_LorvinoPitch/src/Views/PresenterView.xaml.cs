/*
 * Code-behind for the presenter view: when its data context becomes a presenter view model, it
 * builds a CEF browser aimed at the presentation's present page and puts it into the browser host.
 */
using System.Windows;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Utils.Cef;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.UserControls;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Views;
using Xilium.CefGlue.WindowsForms;

namespace Lorvino.Pitch.Views
{
    public partial class PresenterView
    {
        private IPresenterViewRequestHandler requestHandler;
        private IPresenterViewModel presenterViewModel;

        public PresenterView()
        {
            InitializeComponent();
        }

        protected override LorvinoBrowserHost BrowserHost => LorvinoBrowserHost;

        private void BrowserHost_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CreateBrowser(DataContext as IPresenterViewModel);
        }

        private void CreateBrowser(IPresenterViewModel viewModel)
        {
            // Data contexts that are not presenter view models, null included, are ignored and
            // leave any existing browser in place.
            if (viewModel == null) return;
            presenterViewModel = viewModel;
            // Null when the view is not yet in a window or its window is not a
            // BrowserContainerWindow; the value is passed to the browser either way.
            var browserContainerWindow = Window.GetWindow(this)  as BrowserContainerWindow;
            var dialogDisplayer = IoC.Get<IDialogDisplayer>();
            var diagnosticsLogger = IoC.Get<IDiagnosticsLoggingHelper>();
            var cefToNativeMessageProcessor = IoC.Get<ICefToNativeMessageProcessor>();
            var cefContextMenuHandler = new LorvinoCefContextMenuHandler(true);
            requestHandler = IoC.Get<IPresenterViewRequestHandler>();

            var browser = new PresenterCefWebBrowser(requestHandler, cefToNativeMessageProcessor, diagnosticsLogger,
                dialogDisplayer, browserContainerWindow, cefContextMenuHandler, viewModel.WindowId)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                //We need this otherwise CEF shows white border
                Padding = new System.Windows.Forms.Padding(0),
            };
            var pitchViewModel = viewModel.EditorViewModel;
            // The Oid is used when valid and the Lid otherwise, so a document whose Oid is not
            // valid is presented by its Lid.
            var presentationId = pitchViewModel.LorvinoDescriptor.Oid.IsValid() ? pitchViewModel.LorvinoDescriptor.Oid.Value : pitchViewModel.LorvinoDescriptor.Lid.Value;
            browser.StartUrl =
                $"https://lorvino.com/p/{presentationId}/present/";
            // Goes through BrowserHost, which returns LorvinoBrowserHost.
            BrowserHost.LorvinoCefBrowser = browser;
        }
    }
}
