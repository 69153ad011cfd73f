/*
 * Turns a set of target flags into portable files, one per target, made one after another, and
 * returns their paths in enum declaration order. Each call to the creator gets its own observer
 * that maps the creator's 0 to 1 progress into that target's equal slice of the overall range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Writes one portable file per chosen target with the program's portable file creator; the
    /// progress is shared equally between the targets.
    /// </summary>
    public class PortableFileManager : IPortableFileManager
    {
        private readonly IPortableFileCreator portableFileCreator;

        public PortableFileManager(IPortableFileCreator portableFileCreator)
        {
            this.portableFileCreator = portableFileCreator;
        }

        public async Task<IReadOnlyList<string>> CreatePortableFilesAsync(LorvinoDescriptor lorvinoDescriptor,
            PortableTargetType targetTypes, string targetFolder, bool ignoreMissingContents, CancellationToken cancellationToken,
            IObserver<double> progressObserver)
        {
            // None is excluded; when no target flag is set, the list is empty, no file is made and
            // an empty list is returned.
            var targets = Enum.GetValues(typeof(PortableTargetType)).Cast<PortableTargetType>()
                .Where(target => target != PortableTargetType.None && targetTypes.HasFlag(target))
                .ToList();
            var paths = new List<string>();
            for (var i = 0; i < targets.Count; i++)
            {
                // With three targets, the second target maps creator progress 0.5 to 1/3 + 0.5 ×
                // 1/3 = 0.5 overall.
                var start = (double)i / targets.Count;
                var share = 1.0 / targets.Count;
                var targetProgress = System.Reactive.Observer.Create<double>(value => progressObserver?.OnNext(start + value * share));
                // An exception from one target ends the loop; files already written stay on disk,
                // but their paths are not returned.
                paths.Add(await portableFileCreator.CreatePortableFileAsync(lorvinoDescriptor, targets[i], targetFolder,
                    ignoreMissingContents, cancellationToken, targetProgress));
            }

            return paths;
        }
    }
}
