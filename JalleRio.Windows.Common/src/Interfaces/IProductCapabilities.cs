using System;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// What the signed-in user's licence lets the product do. The change streams emit the new
    /// value on each change.
    /// </summary>
    public interface IProductCapabilities
    {
        bool IsUploadBlocked { get; }

        IObservable<bool> IsUploadBlockedChanged { get; }

        bool IsLorvinoCreationEnabled { get; }

        IObservable<bool> IsLorvinoCreationEnabledChanged { get; }

        bool IsMultiLicenseUser { get; }

        IObservable<bool> IsMultiLicenseStateChanged { get; }
    }
}
