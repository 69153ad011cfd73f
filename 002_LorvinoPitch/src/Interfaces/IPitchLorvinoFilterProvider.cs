/*
 * Filter provider that also publishes home screen states, can switch the filter so a given Lorvino
 * is shown, and is disposable.
 */
using System;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchLorvinoFilterProvider : ILorvinoFilterProvider, IObservable<HomeScreenState>, IDisposable
    {
        void ChangeFilterToShowLorvino(LorvinoDescriptor lorvinoDescriptor);
    }
}
