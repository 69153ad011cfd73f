/*
 * Disposable CEF resource handler that receives an editor view model through a setter.
 */
using System;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.Interfaces
{
    public interface IJsResourceHandler : ICefResourceHandler, IDisposable
    {
        void SetEditorViewModel(IPitchEditorViewModel editorViewModel);
    }
}
