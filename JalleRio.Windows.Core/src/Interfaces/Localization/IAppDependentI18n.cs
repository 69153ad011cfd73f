using System;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// The texts whose wording depends on the product.
    /// </summary>
    public interface IAppDependentI18n : IDisposable
    {
        I18n I18n { get; }

        /// <summary>
        /// The name of the filter that lists every synced presentation.
        /// </summary>
        I18nString SyncedPrezisFilterName { get; }
    }
}
