using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Steps shared by the sync commands.
    /// </summary>
    public interface ILorvinoSyncUtility
    {
        /// <summary>
        /// Runs one step of the command; a failing optional step does not fail the command.
        /// </summary>
        Task RunStepAsync(ISyncCommand command, Func<Task> step, bool isOptional = false);

        /// <summary>
        /// Downloads the media to the local library, reporting the done ratio (0..1).
        /// </summary>
        Task DownloadAllMediaAsync(ISyncCommand command, IEnumerable<MediaEntity> mediaEntities, Action<double> progress);

        /// <summary>
        /// Downloads the fonts and media the presentation uses, reporting the done ratio (0..1).
        /// </summary>
        Task DownloadLorvinoResourcesAsync(ISyncCommand command, PdomObject pdomObject, Action<double> progress);

        /// <summary>
        /// The URLs among the media whose absence online does not fail a sync.
        /// </summary>
        IEnumerable<string> GetOptionalMediaUrls(IEnumerable<MediaAsset> mediaAssetsWithOnlineUrl);
    }
}
