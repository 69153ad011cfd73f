using System;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// What the signed-in user's licence lets the product do. The change streams emit the new
    /// value on each change.
    /// </summary>
    public interface IProductCapabilities
    {
        IObservable<bool> IsLorvinoCreationEnabledChanged { get; }
    }
}
