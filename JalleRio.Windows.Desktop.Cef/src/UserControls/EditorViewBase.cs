/*
 * DataContextChanged hands each new view model of the expected type to OnViewModelChanged. That
 * method resolves a fresh request handler, configures it, hooks the view model's close, and hosts
 * the browser either at once or on the first Loaded event. HostBrowser binds the address before
 * creating the browser, then subscribes to the view model's JavaScript calls and media uploads.
 * Those subscriptions are collected so ReleaseBrowser can drop them before the browser is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// The view of an editor: once it has its view model and is in a window, it prepares the editor's
    /// request handler, creates the browser in BrowserHost at the view model's BrowserUrl and runs the
    /// view model's JavaScript calls in it; the browser is released when the view model closes.
    /// </summary>
    public abstract class EditorViewBase<TEditorViewModel> : UserControl where TEditorViewModel : class, IEditorViewModel
    {
        /// <summary>
        /// Shared with derived views. ReleaseBrowser clears it rather than disposing it, so it can
        /// still take new subscriptions if another view model arrives.
        /// </summary>
        protected readonly CompositeDisposable subscriptions = new CompositeDisposable();

        protected EditorViewBase()
        {
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is TEditorViewModel editorViewModel)
                {
                    OnViewModelChanged(editorViewModel);
                }
            };
        }

        protected abstract LorvinoBrowserHost BrowserHost { get; }

        protected IEditorCefRequestHandler<TEditorViewModel> RequestHandler { get; private set; }

        protected Window HostWindow => Window.GetWindow(this);

        protected abstract LorvinoCefWebBrowser CreateBrowser(TEditorViewModel editorViewModel);

        protected abstract void UpdateUploadedMediaEntityReference(UploadMediaEntity uploadedMediaEntity);

        protected abstract void UpdateUploadedMediaEntityReferences(IDictionary<string, UploadMediaEntity> uploadedMediaEntities);

        protected virtual void OnViewModelChanged(TEditorViewModel editorViewModel)
        {
            // Each arriving view model gets the handler resolved here, and ReleaseBrowser later
            // passes this same handler to the browser disposer.
            RequestHandler = IoC.Get<IEditorCefRequestHandler<TEditorViewModel>>();
            RequestHandler.LorvinoDescriptor = editorViewModel.LorvinoDescriptor;
            RequestHandler.SetEditorViewModel(editorViewModel);
            RequestHandler.SetOpeningMode(editorViewModel.OpeningMode);

            // Only a deactivation that closes the view model releases the browser. ReleaseBrowser
            // is marshalled to the UI thread because it replaces the host's child control.
            editorViewModel.Deactivated += (sender, e) =>
            {
                if (e.WasClosed)
                {
                    Execute.OnUIThread(ReleaseBrowser);
                }

                return Task.CompletedTask;
            };

            if (IsLoaded)
            {
                HostBrowser(editorViewModel);
                return;
            }

            // The handler removes itself, so the browser is hosted once even if the control is
            // unloaded and loaded again.
            RoutedEventHandler onLoaded = null;
            onLoaded = (sender, e) =>
            {
                Loaded -= onLoaded;
                HostBrowser(editorViewModel);
            };
            Loaded += onLoaded;
        }

        protected void ExecuteJavascript(string javascript)
        {
            BrowserHost?.LorvinoCefBrowser?.ExecuteJavaScript(javascript);
        }

        public void FocusOnContent()
        {
            Execute.OnUIThread(() =>
            {
                BrowserHost?.Focus();
                BrowserHost?.LorvinoCefBrowser?.SetFocus();
            });
        }

        private void HostBrowser(TEditorViewModel editorViewModel)
        {
            // The binding must come before the browser is assigned, because the LorvinoCefBrowser
            // setter copies BrowserUrl into the new browser's StartUrl.
            BrowserHost.SetBinding(LorvinoBrowserHost.BrowserUrlProperty,
                new Binding(nameof(IEditorViewModel.BrowserUrl)) { Source = editorViewModel, Mode = BindingMode.OneWay });
            BrowserHost.LorvinoCefBrowser = CreateBrowser(editorViewModel);
            subscriptions.Add(editorViewModel.Subscribe(javascriptCall => ExecuteJavascript(javascriptCall.Code)));
            // Upload notifications are moved to the UI thread before the references in the page
            // are updated.
            subscriptions.Add(editorViewModel.LorvinoDescriptor.LorvinoState.MediaUploaded
                .Subscribe(uploaded => Execute.OnUIThread(() => UpdateUploadedMediaEntityReferences(uploaded))));
        }

        private void ReleaseBrowser()
        {
            // Subscriptions are dropped first, so no JavaScript call or upload reaches a browser
            // that is being released.
            subscriptions.Clear();
            var browser = BrowserHost?.LorvinoCefBrowser;
            if (browser == null)
            {
                return;
            }

            BrowserHost.LorvinoCefBrowser = null;
            IoC.Get<ILorvinoCefBrowserDisposer>()?.DisposeBrowser(browser, RequestHandler);
        }
    }
}
