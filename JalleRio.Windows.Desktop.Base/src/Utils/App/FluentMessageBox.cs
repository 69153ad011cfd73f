using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// A message box set up step by step; awaiting it shows it (once) and gives the result.
    /// </summary>
    public class FluentMessageBox : IFluentMessageBox
    {
        private readonly MessageBoxViewModel viewModel;
        private readonly Func<MessageBoxViewModel, Task<MessageBoxResult>> display;
        private Task<MessageBoxResult> shown;

        public FluentMessageBox(MessageBoxViewModel viewModel, Func<MessageBoxViewModel, Task<MessageBoxResult>> display)
        {
            this.viewModel = viewModel;
            this.display = display;
        }

        public IFluentMessageBox WithParent(WindowId parentWindowId)
        {
            viewModel.ParentWindow = parentWindowId;
            return this;
        }

        public IFluentMessageBox WithImage(MessageBoxImage image)
        {
            viewModel.Image = image;
            return this;
        }

        public IFluentMessageBox WithButton(MessageBoxButton button)
        {
            viewModel.Buttons.Add(button);
            return this;
        }

        public IFluentMessageBox WithDefaultButton(I18nString text)
        {
            return WithButton(new DefaultMessageBoxButton(text));
        }

        public IFluentMessageBox WithCancelButton(I18nString text)
        {
            return WithButton(new CancelMessageBoxButton(text));
        }

        public IFluentMessageBox WithCancelButton(I18n i18n)
        {
            return WithCancelButton(i18n?.CancelButton);
        }

        public TaskAwaiter<MessageBoxResult> GetAwaiter()
        {
            if (shown == null)
            {
                shown = display(viewModel);
            }

            return shown.GetAwaiter();
        }
    }
}
