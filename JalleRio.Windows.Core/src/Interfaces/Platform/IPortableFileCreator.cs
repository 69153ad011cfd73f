using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IPortableFileCreator
    {
        /// <summary>
        /// Converts the presentation to the form the portable player can show.
        /// </summary>
        Task<ConvertToPortableCompatibleResult> ConvertToPortableCompatibleResult(LorvinoDescriptor lorvinoDescriptor, CancellationToken cancellationToken, IObserver<double> progressObserver);

        /// <summary>
        /// Writes the presentation as a portable file for one target into the folder; returns its path.
        /// </summary>
        Task<string> CreatePortableFileAsync(LorvinoDescriptor lorvinoDescriptor, PortableTargetType targetType, string targetFolder,
            bool ignoreMissingContents, CancellationToken cancellationToken, IObserver<double> progressObserver);
    }
}
