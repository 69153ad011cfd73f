using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A dialog that ends with a user action of type <typeparamref name="TAction"/>, turned into a
    /// <typeparamref name="TResult"/> by <see cref="CreateNewResult"/>.
    /// Setting <see cref="DialogResult"/> ends the dialog: the result is made once, the window is
    /// closed and <see cref="WaitForResultAsync"/> completes. Closing the window ends it through
    /// <see cref="Close"/>, which a derived dialog may refuse by not setting a result.
    /// The texts are set by <see cref="InitializeUI"/>, run again when the UI culture changes.
    /// </summary>
    public abstract class DialogViewModelBase<TResult, TAction> : ScreenBase, IDialogViewModelBaseWithResult<TResult>
        where TAction : struct, Enum
    {
        private readonly TaskCompletionSource<TResult> resultSource =
            new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly IDisposable cultureSubscription;
        private TAction dialogResult;
        private bool isClosingFromView;

        protected DialogViewModelBase(ILocalizationManager localizationManager)
        {
            cultureSubscription = localizationManager.CultureChanged.Subscribe(_ => Execute.OnUIThread(InitializeUI));
        }

        public abstract WindowId ParentWindowId { get; }

        /// <summary>
        /// The action the dialog ended with; setting it ends the dialog (later sets are ignored).
        /// </summary>
        public TAction DialogResult
        {
            get => dialogResult;
            set
            {
                if (IsClosed)
                {
                    return;
                }

                dialogResult = value;
                NotifyOfPropertyChange();
                End(value);
            }
        }

        public bool IsDialogClosedUsingTheKeyboard { get; set; }

        public bool IsClosed { get; private set; }

        public TResult Result { get; private set; }

        /// <summary>
        /// The action of closing without a choice: the action named Close, else Cancel, else the
        /// first one.
        /// </summary>
        protected virtual TAction CloseAction
        {
            get
            {
                foreach (var name in new[] { "Close", "Cancel" })
                {
                    if (Enum.TryParse(name, out TAction action) && Enum.IsDefined(typeof(TAction), action))
                    {
                        return action;
                    }
                }

                return default(TAction);
            }
        }

        public abstract TResult CreateNewResult(TAction userAction);

        public Task<TResult> WaitForResultAsync()
        {
            return resultSource.Task;
        }

        /// <summary>
        /// Ends the dialog with <see cref="CloseAction"/>.
        /// </summary>
        public virtual void Close()
        {
            DialogResult = CloseAction;
        }

        /// <summary>
        /// Closing from the keyboard (Escape): as <see cref="Close"/>, and the result says so.
        /// </summary>
        public void CloseUsingTheKeyboard()
        {
            IsDialogClosedUsingTheKeyboard = true;
            Close();
        }

        /// <summary>
        /// The window asks to close: it may once the dialog has ended, which <see cref="Close"/>
        /// does unless the derived dialog refuses.
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            if (!IsClosed)
            {
                isClosingFromView = true;
                try
                {
                    Close();
                }
                finally
                {
                    isClosingFromView = false;
                }
            }

            callback(IsClosed);
        }

        /// <summary>
        /// Ends a dialog that is still open with <see cref="CloseAction"/>, which closes its window.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsClosed)
            {
                End(CloseAction);
            }

            cultureSubscription.Dispose();
        }

        /// <summary>
        /// Sets the dialog's texts; run by the derived dialog and again on each culture change.
        /// </summary>
        protected abstract void InitializeUI();

        protected override void OnDeactivate(bool close)
        {
            // Closed by its conductor or window without passing through CanClose.
            if (close && !IsClosed)
            {
                isClosingFromView = true;
                End(CloseAction);
                isClosingFromView = false;
            }

            base.OnDeactivate(close);
        }

        private void End(TAction action)
        {
            IsClosed = true;
            Result = CreateNewResult(action);
            NotifyOfPropertyChange(nameof(IsClosed));
            NotifyOfPropertyChange(nameof(Result));

            if (!isClosingFromView)
            {
                TryClose();
            }

            resultSource.TrySetResult(Result);
        }
    }
}
