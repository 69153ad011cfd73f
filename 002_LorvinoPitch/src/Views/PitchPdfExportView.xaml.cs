/*
 * Code-behind for the PDF export view: when a view model arrives as the data context, it wires the
 * editor view model into the request handler, binds the browser address, creates the CEF browser
 * control and routes JavaScript calls from the editor view model into that browser.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.UserControls;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Xilium.CefGlue.WindowsForms;

namespace Lorvino.Pitch.Views
{
    public partial class PitchPdfExportView
    {
        public PitchPdfExportView()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The data context must be an IPitchPdfExportViewModel; any other value, or null,
            // makes this line throw.
            var editorViewModel = (e.NewValue as IPitchPdfExportViewModel).EditorViewModel;

            // The request handler is configured before the browser is built, because CreateBrowser
            // hands this same handler to the new browser.
            RequestHandler.LorvinoDescriptor = editorViewModel.LorvinoDescriptor;
            RequestHandler.SetEditorViewModel(editorViewModel);
            RequestHandler.SetOpeningMode(editorViewModel.OpeningMode);
            // One-way, so BrowserUrl changes on the view model flow to the host, never back.
            var browserUrlBinding = new Binding
            {
                Source = editorViewModel,
                Path = new PropertyPath(nameof(editorViewModel.BrowserUrl)),
                Mode = BindingMode.OneWay
            };
            LorvinoBrowserHost.SetBinding(LorvinoBrowserHost.BrowserUrlProperty, browserUrlBinding);
            LorvinoBrowserHost.LorvinoCefBrowser = CreateBrowser(editorViewModel);

            // Each JavaScript call the editor view model publishes is run in the browser created
            // above.
            editorViewModel.Subscribe(jsCall => { ExecuteJavascript(jsCall.Code); });
        }

        private void ExecuteJavascript(string javascript)
        {
            LorvinoBrowserHost.LorvinoCefBrowser?.ExecuteJavaScript(javascript);
        }

        private LorvinoCefWebBrowser CreateBrowser(IPitchEditorViewModel editorViewModel)
        {
            var dialogDisplayer = IoC.Get<IDialogDisplayer>();
            var diagnosticsLogger = IoC.Get<IDiagnosticsLoggingHelper>();
            var cefToNativeMessageProcessor = IoC.Get<ICefToNativeMessageProcessor>();
            var cefContextMenuHandler = new LorvinoCefContextMenuHandler(true);

            // The window id is derived from the document's Lid, tying this browser to its PDF
            // export window.
            return new PitchCefWebBrowser(RequestHandler, cefToNativeMessageProcessor, diagnosticsLogger,
                dialogDisplayer,
                cefContextMenuHandler, WindowId.CreatePdfExportWindowId(editorViewModel.LorvinoDescriptor.Lid))
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                //We need this otherwise CEF shows white border
                Padding = new System.Windows.Forms.Padding(0)
            };
        }

        protected override LorvinoBrowserHost BrowserHost => LorvinoBrowserHost;
    }
}
