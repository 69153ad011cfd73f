using System;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.Interfaces
{
    /// <summary>
    /// Answers the editor's https://js-desktop-service/&lt;Service&gt;/&lt;method&gt; calls with the service
    /// providers; it needs the editor's view model, and passes on their file dialog requests.
    /// </summary>
    public interface IEditorServiceProviderDispatcher : IResourceHandler, IResourceHandler<IPitchEditorViewModel>,
        IObservable<FileDialogInformation>, IDisposable
    {
    }
}
