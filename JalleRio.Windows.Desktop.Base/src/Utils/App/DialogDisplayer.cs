/*
 * Dialogs are shown on one of two paths. DisplayDialogAsync queues the window on the UI thread and
 * returns a task that waits for the view model's result. DisplayDialog blocks in
 * Execute.OnUIThread until the modal window closes, then reads Result. Both wrap the dialog in
 * OnDialogOpening and OnDialogClosed, which push and remove the view model on the dialog stack,
 * move the counter behind IsDialogOpened and raise DialogRequested or DialogClosed. ShowModal
 * takes the window manager from IoC, attaches any view bound in DialogViewBindings and sets an
 * owner only when the parent window is visible.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Shows dialog view models as modal windows over their parent window
    /// (<see cref="IDialogViewModelBaseWithResult{TResult}.ParentWindowId"/>) and reports when
    /// dialogs open and close; each shown dialog stands on the shared dialog stack until it closes.
    /// </summary>
    public abstract class DialogDisplayer : IDialogDisplayer
    {
        public const string InsertMediaOfflineTitleKey = "InsertMediaWithConversionOfflineErrorTitle";
        public const string InsertMediaOfflineMessageKey = "InsertMediaWithConversionOfflineErrorMessage";

        private readonly IFluentMessageBoxFactory fluentMessageBoxFactory;
        private readonly IDialogStackViewModel dialogStackViewModel;
        /// <summary>
        /// Subject.OnNext runs subscribers synchronously on the thread that opens or closes the
        /// dialog; on the async path this can be a thread-pool thread.
        /// </summary>
        private readonly Subject<Unit> dialogRequested = new Subject<Unit>();
        private readonly Subject<Unit> dialogClosed = new Subject<Unit>();
        /// <summary>
        /// Changed only with Interlocked and read with Volatile, so IsDialogOpened holds on any
        /// thread. With two overlapping dialogs the count is 2, and it stays above 0 until both
        /// have closed.
        /// </summary>
        private int openedDialogCount;

        protected DialogDisplayer(ITranslationManager translationManager, ILocalizationManager localizationManager,
            IViewModelFactory viewModelFactory, IFluentMessageBoxFactory fluentMessageBoxFactory, IDialogStackViewModel dialogStackViewModel)
        {
            this.fluentMessageBoxFactory = fluentMessageBoxFactory;
            this.dialogStackViewModel = dialogStackViewModel;
            TranslationManager = translationManager;
        }

        protected ITranslationManager TranslationManager { get; }

        public IObservable<Unit> DialogRequested => dialogRequested;

        public IObservable<Unit> DialogClosed => dialogClosed;

        public bool IsDialogOpened => Volatile.Read(ref openedDialogCount) > 0;

        /// <summary>
        /// Returns the box without showing or awaiting it; ShowInsertMediaOfflineErrorAsync sets
        /// its parent with WithParent and then awaits it.
        /// </summary>
        public IFluentMessageBox ShowMessageStripeAsync(I18nString message, I18nString title)
        {
            return fluentMessageBoxFactory.Create(message, title);
        }

        /// <summary>
        /// Tells, over the presentation's editor, that media needing conversion cannot be inserted
        /// offline.
        /// </summary>
        public void ShowInsertMediaWithConversionOfflineErrorMessage(Lid lid)
        {
            ShowInsertMediaOfflineErrorAsync(lid).Forget();
        }

        public abstract ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        public abstract Task<ShareDialogResult> ShowShareDialogInEditorAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        public abstract Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        public abstract Task<ExportPresentationDialogResult> ShowExportPresentationDialogAsync(LorvinoDescriptor lorvinoDescriptor);

        public abstract Task<LicenseExpirationDialogResult> ShowLicenseExpirationDialogAsync(UserAccount userAccount, bool hasOnlyOtherLicense);

        /// <summary>
        /// Shows the dialog and returns at once; the task completes with the dialog's result when
        /// it closes.
        /// </summary>
        protected internal Task<TResult> DisplayDialogAsync<TResult>(IDialogViewModelBaseWithResult<TResult> viewModel)
        {
            // Runs on the caller's thread before the window exists, so the stack and
            // IsDialogOpened already count this dialog when the method returns.
            OnDialogOpening(viewModel);
            Execute.BeginOnUIThread(() => ShowModal(viewModel, viewModel.ParentWindowId));
            // The wait begins before the queued window is shown. Its finally undoes the opening
            // bookkeeping when the result arrives or when the wait fails.
            return WaitForCloseAsync(viewModel);
        }

        /// <summary>
        /// Shows the dialog and returns its result once it is closed.
        /// </summary>
        protected TResult DisplayDialog<TResult>(IDialogViewModelBaseWithResult<TResult> viewModel)
        {
            OnDialogOpening(viewModel);
            // The finally undoes OnDialogOpening even when showing throws, which keeps the count
            // and the stack balanced.
            try
            {
                Execute.OnUIThread(() => ShowModal(viewModel, viewModel.ParentWindowId));
                return viewModel.Result;
            }
            finally
            {
                OnDialogClosed(viewModel);
            }
        }

        /// <summary>
        /// Shows the dialog's view in a modal window over its parent window.
        /// </summary>
        protected virtual void ShowModal(object viewModel, WindowId parentWindowId)
        {
            var windowManager = IoC.Get<ILorvinoWindowManager>();
            var settings = new Dictionary<string, object>();
            var owner = parentWindowId != null ? windowManager.GetWindowById(parentWindowId) : null;
            // With a missing or hidden parent no owner is set, so the dialog opens as a free
            // window with its own taskbar button.
            if (owner != null && owner.IsVisible)
            {
                settings["Owner"] = owner;
                settings["WindowStartupLocation"] = WindowStartupLocation.CenterOwner;
                settings["ShowInTaskbar"] = false;
            }

            // Must come before ShowDialog, so the window manager uses the attached view instead of
            // looking one up by name.
            DialogViewBindings.AttachBoundView(viewModel);
            windowManager.ShowDialog(viewModel, null, settings);
        }

        private async Task<TResult> WaitForCloseAsync<TResult>(IDialogViewModelBaseWithResult<TResult> viewModel)
        {
            try
            {
                return await viewModel.WaitForResultAsync();
            }
            finally
            {
                OnDialogClosed(viewModel);
            }
        }

        private async Task ShowInsertMediaOfflineErrorAsync(Lid lid)
        {
            await ShowMessageStripeAsync(Translate(InsertMediaOfflineMessageKey), Translate(InsertMediaOfflineTitleKey))
                .WithParent(WindowId.CreateLorvinoWindowId(lid));
        }

        private I18nString Translate(string key)
        {
            return new I18nString(() => TranslationManager.GetTranslation(key));
        }

        private void OnDialogOpening(object viewModel)
        {
            // The stack is updated first, then the count, then the event, so DialogRequested
            // subscribers already see the dialog on the stack and IsDialogOpened true.
            dialogStackViewModel.Push(viewModel);
            Interlocked.Increment(ref openedDialogCount);
            dialogRequested.OnNext(Unit.Default);
        }

        private void OnDialogClosed(object viewModel)
        {
            // Must run exactly once per OnDialogOpening; each extra call would drop the count
            // below the number of open dialogs.
            dialogStackViewModel.Remove(viewModel);
            Interlocked.Decrement(ref openedDialogCount);
            dialogClosed.OnNext(Unit.Default);
        }
    }
}
