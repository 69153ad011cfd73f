using System;
using System.Reactive;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoCreationFinishedStream
    {
        /// <summary>
        /// Emits once the new presentation has been created.
        /// </summary>
        IObservable<Unit> GetCreationFinishedStream(LorvinoDescriptor lorvinoDescriptor);
    }
}
