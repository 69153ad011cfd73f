/*
 * Disposable resource handler that is told which LorvinoOpeningMode to use through SetOpeningMode.
 */
using System;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.Interfaces
{
    public interface IJsLorvinoLoader : IResourceHandler, IDisposable
    {
        void SetOpeningMode(LorvinoOpeningMode openingMode);
    }
}
