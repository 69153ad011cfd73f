using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Message boxes shown through the program's dialog displayer when they are awaited.
    /// </summary>
    public class FluentMessageBoxFactory : IFluentMessageBoxFactory
    {
        private readonly ILocalizationManager localizationManager;

        public FluentMessageBoxFactory(ILocalizationManager localizationManager)
        {
            this.localizationManager = localizationManager;
        }

        public IFluentMessageBox Create(I18nString message, I18nString title)
        {
            return new FluentMessageBox(new MessageBoxViewModel(localizationManager, message, title),
                viewModel => ((DialogDisplayer)IoC.Get<IDialogDisplayer>()).DisplayDialogAsync(viewModel));
        }
    }
}
