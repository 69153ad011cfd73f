/*
 * Shared base of the editor providers: each one has a settable LorvinoDescriptor and editor view
 * model, plus an observable stream of file dialog requests.
 */
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using System;

namespace Lorvino.Pitch.Utils.Interfaces
{
    public interface IEditorServiceProviderBase
    {
        LorvinoDescriptor LorvinoDescriptor { get; set; }
        IPitchEditorViewModel EditorViewModel { get; set; }

        IObservable<FileDialogInformation> FileDialogRequested { get; }
    }
}
