using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    /// <summary>
    /// Files of portable exports.
    /// </summary>
    public interface IPortableFileManager
    {
        /// <summary>
        /// Writes one portable file per target into the folder; returns their paths.
        /// </summary>
        Task<IReadOnlyList<string>> CreatePortableFilesAsync(LorvinoDescriptor lorvinoDescriptor, PortableTargetType targetTypes,
            string targetFolder, bool ignoreMissingContents, CancellationToken cancellationToken, IObserver<double> progressObserver);
    }
}
