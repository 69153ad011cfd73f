// Stand-in for the WPF platform part of Caliburn.Micro (not served here): ties a window's lifetime to its view model (activate, guard the close, deactivate).
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    internal sealed class WindowConductor
    {
        private readonly object model;
        private readonly Window view;
        private bool deactivatingFromView;
        private bool deactivateFromViewModel;
        private bool actuallyClosing;

        public WindowConductor(object model, Window view)
        {
            this.model = model;
            this.view = view;
        }

        public async Task InitialiseAsync()
        {
            if (model is IActivate activatable) await activatable.ActivateAsync(CancellationToken.None);
            if (model is IDeactivate deactivatable)
            {
                view.Closed += Closed;
                deactivatable.Deactivated += Deactivated;
            }
            if (model is IGuardClose) view.Closing += Closing;
        }

        /// <summary>
        /// The window was closed: the model is deactivated and closed.
        /// </summary>
        private async void Closed(object sender, EventArgs e)
        {
            view.Closed -= Closed;
            view.Closing -= Closing;
            if (deactivateFromViewModel) return;
            deactivatingFromView = true;
            await ((IDeactivate) model).DeactivateAsync(true, CancellationToken.None);
            deactivatingFromView = false;
        }

        /// <summary>
        /// The model was closed: its window is closed too.
        /// </summary>
        private Task Deactivated(object sender, DeactivationEventArgs e)
        {
            if (!e.WasClosed) return Task.CompletedTask;
            ((IDeactivate) model).Deactivated -= Deactivated;
            if (deactivatingFromView) return Task.CompletedTask;
            deactivateFromViewModel = true;
            actuallyClosing = true;
            view.Close();
            actuallyClosing = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The close is held until the model's CanCloseAsync answers; then the window is closed
        /// again (with its dialog result).
        /// </summary>
        private async void Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel) return;
            if (actuallyClosing)
            {
                actuallyClosing = false;
                return;
            }
            var cachedDialogResult = view.DialogResult;
            e.Cancel = true;
            await Task.Yield();
            if (!await ((IGuardClose) model).CanCloseAsync(CancellationToken.None)) return;
            actuallyClosing = true;
            if (cachedDialogResult == null) view.Close();
            else if (view.DialogResult != cachedDialogResult) view.DialogResult = cachedDialogResult;
        }
    }
}
