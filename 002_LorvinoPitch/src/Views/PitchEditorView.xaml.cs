/*
 * Hosts the editor's embedded Chromium browser inside a WPF editor view and connects the view
 * model to it. CreateBrowser, an override of the base class, receives the view model, routes its
 * focus requests to FocusOnContent and builds a PitchCefWebBrowser from services resolved through
 * the IoC container. Uploaded media reach the page as JSON passed into a JavaScript call. Keyboard
 * shortcuts streamed by the view model are parsed into key codes and sent into the browser on the
 * dispatcher. Both subscriptions go into the inherited subscriptions collection.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Caliburn.Micro;
using Newtonsoft.Json;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.UserControls;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PitchEditorView.xaml
    /// </summary>
    public partial class PitchEditorView : EditorViewBase<IPitchEditorViewModel>
    {
        private IPitchEditorViewModel editorViewModel;

        public PitchEditorView()
        {
            InitializeComponent();
        }

        protected override LorvinoBrowserHost BrowserHost => LorvinoBrowserHost;

        protected override LorvinoCefWebBrowser CreateBrowser(IPitchEditorViewModel editorViewModel)
        {
            this.editorViewModel = editorViewModel;

            // Each focus request from the view model moves keyboard focus into the browser
            // content, and the subscription joins the shortcut subscription in the shared
            // collection.
            subscriptions.Add(
                editorViewModel.FocusRequested.Subscribe(_ =>
                {
                    FocusOnContent();
                })
            );

            var dialogDisplayer = IoC.Get<IDialogDisplayer>();
            var diagnosticsLoggingHelper = IoC.Get<IDiagnosticsLoggingHelper>();
            var cefMessageProc = IoC.Get<ICefToNativeMessageProcessor>();
            var handler = new LorvinoCefContextMenuHandler(true);

            // HostWindow is cast with as, so a host that is not a PitchLorvinoWindow passes null;
            // the browser fills its container with no padding.
            return new PitchCefWebBrowser(
                RequestHandler,
                cefMessageProc,
                diagnosticsLoggingHelper,
                dialogDisplayer,
                HostWindow as PitchLorvinoWindow,
                handler,
                editorViewModel.WindowId)
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(0)
            };
        }

        protected override void UpdateUploadedMediaEntityReference(JalleRio.Windows.Common.Models.UploadMediaEntity uploadedMediaEntity)
        {
        }

        protected override void UpdateUploadedMediaEntityReferences(System.Collections.Generic.IDictionary<string, JalleRio.Windows.Common.Models.UploadMediaEntity> uploadedMediaEntities)
        {
            // Each entry keeps its key but is cut down to ResourceId, Url and FileName, so the
            // JSON becomes an object keyed like the dictionary, e.g.
            // {"a":{"ResourceId":...,"Url":...,"FileName":...}}.
            var transformed = uploadedMediaEntities.ToDictionary(
                kvp => kvp.Key,
                kvp => new
                {
                    ResourceId = kvp.Value.ResourceId,
                    Url = kvp.Value.Url,
                    FileName = kvp.Value.FileName
                });

            var json = JsonConvert.SerializeObject(transformed);
            // The JSON text is inlined as the literal argument to updateMediaAssets on the page's
            // DesktopAPI object.
            ExecuteJavascript($"window['DesktopAPI'].updateMediaAssets({json});");
        }

        protected override void OnViewModelChanged(IPitchEditorViewModel editorViewModel)
        {
            base.OnViewModelChanged(editorViewModel);
            // ObserveOnDispatcher delivers each shortcut on the dispatcher current when the
            // subscription is made, so the browser is touched from that thread.
            subscriptions.Add(
                editorViewModel.ShortcutsToSendToBrowserStream
                    .ObserveOnDispatcher()
                    .Subscribe(SendShortcutToBrowser)
            );
        }

        private void SendShortcutToBrowser(string shortcut)
        {
            try
            {
                Keys keyCode;
                // The text is upper-cased and parsed as a Windows Forms Keys name, so "f5" becomes
                // Keys.F5; a string naming no member sends nothing.
                if (Enum.TryParse(shortcut.ToUpperInvariant(), out keyCode))
                {
                    // Focus goes to the browser first so the key lands in it; a null host skips
                    // both calls.
                    LorvinoBrowserHost?.LorvinoCefBrowser.SetFocus();
                    LorvinoBrowserHost?.LorvinoCefBrowser.SendKey(keyCode);
                }
            }
            catch
            {
                // Chromium will handle keycode if not sent in advance, just ignore it silently here.
            }
        }
    }
}
