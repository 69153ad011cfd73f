/*
 * Each update check is a session that owns its own Squirrel update manager. A check that finds
 * nothing disposes the session and returns null. A check that finds releases publishes the update
 * info on the replay stream and hands the session to an UpdateDownloader, which downloads, applies
 * and then disposes it. Release notes are fetched beside each found update and cached in user
 * storage; reading them prefers that cache. InstallUpdateAsync does not reuse a session: it
 * creates a fresh manager for an update downloaded earlier.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Utils.Update
{
    /// <summary>
    /// Finds, downloads and installs updates through Squirrel. Each check is a session with its
    /// own update manager, released once the found update is installed or turned out to be none.
    /// </summary>
    public class PitchApplicationUpdater : IPitchApplicationUpdater
    {
        private const string ReleaseNotesFileName = "release-notes.html";
        private const double BytesInMB = 1024 * 1024;

        private readonly ISquirrelUpdateManagerFactory updateManagerFactory;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IFileManager fileManager;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        /// <summary>
        /// Buffer of one: after two checks have found updates, a new subscriber receives only the
        /// second.
        /// </summary>
        private readonly ReplaySubject<PitchUpdateInfo> updateAvailable = new ReplaySubject<PitchUpdateInfo>(1);

        public PitchApplicationUpdater(ISquirrelUpdateManagerFactory updateManagerFactory,
            IBinaryDownloaderService binaryDownloaderService, IFileManager fileManager,
            IUserStoragePathProvider userStoragePathProvider)
        {
            this.updateManagerFactory = updateManagerFactory;
            this.binaryDownloaderService = binaryDownloaderService;
            this.fileManager = fileManager;
            this.userStoragePathProvider = userStoragePathProvider;
        }

        /// <summary>
        /// The update each check found; a late subscriber gets the latest one first.
        /// </summary>
        public IObservable<PitchUpdateInfo> UpdateAvailableStream => updateAvailable;

        public bool IgnoreDeltaUpdates { get; set; }

        /// <summary>
        /// Written by DownloadReleaseNotesAsync and read first by ReadOrGetCachedReleaseNotesHtml.
        /// </summary>
        private string ReleaseNotesCachePath => Path.Combine(userStoragePathProvider.LorvinoStorageRoot, ReleaseNotesFileName);

        /// <summary>
        /// Joined by plain concatenation, with no separator added between base and file name.
        /// </summary>
        private string ReleaseNotesUrl => updateManagerFactory.ReleaseNotesUrl + ReleaseNotesFileName;

        /// <summary>
        /// The notes cached when the last update was found; fetched (and cached) when there are
        /// none yet. Empty when they cannot be had.
        /// </summary>
        public string ReadOrGetCachedReleaseNotesHtml()
        {
            if (fileManager.FileExists(ReleaseNotesCachePath))
            {
                return fileManager.ReadTextFile(ReleaseNotesCachePath);
            }

            // Task.Run keeps the async download off the caller's context while the caller blocks
            // on it. A successful download also writes the cache, so the next call reads the file
            // instead.
            var releaseNotes = Task.Run(() => DownloadReleaseNotesAsync(CancellationToken.None)).GetAwaiter().GetResult();
            return releaseNotes ?? string.Empty;
        }

        public async Task<IUpdateDownloader<PitchUpdateInfo>> CheckUpdateAvailabilityAsync(UpdateStartedFrom? startedFrom, CancellationToken cancellationToken)
        {
            // The session takes the new manager and the token, and stays responsible for disposing
            // the manager.
            var session = new PitchUpdateSessionState(updateManagerFactory.Create(cancellationToken), Guid.NewGuid().ToString(), startedFrom, cancellationToken);
            try
            {
                var squirrelUpdateInfo = await session.SquirrelUpdateManager.CheckForUpdate(IgnoreDeltaUpdates);
                cancellationToken.ThrowIfCancellationRequested();
                // No downloader will own the session in this case, so it is released here.
                if (squirrelUpdateInfo == null || squirrelUpdateInfo.ReleasesToApply.Count == 0)
                {
                    session.Dispose();
                    return null;
                }

                // When Squirrel reports no installed release, the entry assembly's version stands
                // in.
                var installedVersion = squirrelUpdateInfo.CurrentlyInstalledVersion?.Version.Version ?? Assembly.GetEntryAssembly()?.GetName().Version;
                session.UpdateInfo = new PitchUpdateInfo(installedVersion, squirrelUpdateInfo, squirrelUpdateInfo.ReleasesToApply);
                updateAvailable.OnNext(session.UpdateInfo);
                // The notes of the found version replace the cached ones; failing that, the old
                // ones stay.
                DownloadReleaseNotesAsync(cancellationToken).Forget();
                // From here the downloader owns the session and disposes it.
                return new UpdateDownloader(session);
            }
            catch
            {
                // Any failure, including the cancellation thrown after the check, releases the
                // manager before rethrowing.
                session.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Applies the releases of an update downloaded before, reporting the progress; the stream
        /// completes when the update is installed.
        /// </summary>
        public IObservable<ApplicationUpdateEvent> InstallUpdateAsync(PitchUpdateInfo updateInfo, CancellationToken cancellationToken)
        {
            // The stream completes when the async delegate finishes and ends with an error if it
            // throws. Each subscription creates and disposes its own manager.
            return Observable.Create<ApplicationUpdateEvent>(async observer =>
            {
                using (var updateManager = updateManagerFactory.Create(cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await updateManager.ApplyReleases(updateInfo.SquirrelUpdateInfo, progress => observer.OnNext(new InstallingUpdate(progress)));
                }
            });
        }

        Task IApplicationUpdater<PitchUpdateInfo>.InstallUpdateAsync(PitchUpdateInfo updateInfo, CancellationToken cancellationToken)
        {
            // DefaultIfEmpty lets ToTask complete when the install reports no progress at all,
            // since an empty sequence would otherwise fault the task.
            return InstallUpdateAsync(updateInfo, cancellationToken).DefaultIfEmpty().ToTask(cancellationToken);
        }

        private async Task<string> DownloadReleaseNotesAsync(CancellationToken cancellationToken)
        {
            try
            {
                var data = await binaryDownloaderService.DownloadBytesAsync(ReleaseNotesUrl, cancellationToken);
                // An empty or failed download leaves any existing cache file untouched.
                if (data.IsNullOrEmpty())
                {
                    return null;
                }

                await fileManager.WriteFileAsync(ReleaseNotesCachePath, data);
                // The bytes are decoded as UTF-8 after being cached unchanged.
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The update a check found: downloads its releases, then applies them, and releases the
        /// session's update manager at the end.
        /// </summary>
        private sealed class UpdateDownloader : IUpdateDownloader<PitchUpdateInfo>
        {
            private readonly PitchUpdateSessionState session;

            public UpdateDownloader(PitchUpdateSessionState session)
            {
                this.session = session;
            }

            public PitchUpdateInfo UpdateInfo => session.UpdateInfo;

            public IObservable<ApplicationUpdateEvent> DownloadAndInstallUpdateAsync(CancellationToken cancellationToken)
            {
                return Observable.Create<ApplicationUpdateEvent>(async observer =>
                {
                    try
                    {
                        var releases = UpdateInfo.ReleaseEntriesToDownload.ToList();
                        // Sizes are summed and rounded up to whole MB: releases of 1,048,576 and
                        // 524,288 bytes give 1.5, reported as 2.
                        var downloadSizeInMB = (long)Math.Ceiling(releases.Sum(release => release.Filesize) / BytesInMB);
                        await session.SquirrelUpdateManager.DownloadReleases(releases,
                            progress => observer.OnNext(new DownloadingUpdate(downloadSizeInMB, progress)));
                        // The token is checked only here, between download and apply; the two
                        // Squirrel calls are not given it.
                        cancellationToken.ThrowIfCancellationRequested();
                        await session.SquirrelUpdateManager.ApplyReleases(UpdateInfo.SquirrelUpdateInfo,
                            progress => observer.OnNext(new InstallingUpdate(progress)));
                    }
                    finally
                    {
                        // Runs on success, error or cancellation alike, so the session's manager
                        // is released however the subscription ends.
                        session.Dispose();
                    }
                });
            }
        }
    }
}
