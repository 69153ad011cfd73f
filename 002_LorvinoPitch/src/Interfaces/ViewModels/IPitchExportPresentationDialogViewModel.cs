/*
 * Adds an ExportPresentationDialogResult to the export presentation dialog contract;
 * InitializeAsync takes the descriptor, as the factory's creator does.
 */
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchExportPresentationDialogViewModel : IExportPresentationDialogViewModel, IDialogViewModelBaseWithResult<ExportPresentationDialogResult>
    {
        Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
