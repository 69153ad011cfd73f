using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The terms of use dialog; its result is true when the terms are accepted.
    /// </summary>
    public interface ITermsOfUseDialogViewModel : IDialogViewModelBaseWithResult<bool>
    {
    }
}
