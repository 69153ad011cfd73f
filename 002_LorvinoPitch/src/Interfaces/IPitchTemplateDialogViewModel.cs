/*
 * Disposable dialog view model producing a PitchTemplateDialogResult; Initialize takes the same
 * descriptor that the factory's template sync creator receives.
 */
using Lorvino.Pitch.Models.TemplateUpdate;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchTemplateDialogViewModel : IDialogViewModelBaseWithResult<PitchTemplateDialogResult>, IDisposable
    {
        void Initialize(LorvinoDescriptor lorvinoDescriptor);
    }
}
