/*
 * Keeps the locally cached templates in step with a remote template list. It fetches that list,
 * compares it by version with the cached list, downloads new or updated templates with their
 * assets, fonts and media, and saves the resulting list through the template store. A background
 * sync fires when the user is logged in and the connection is online, and a manual sync limited to
 * organization templates reports progress through an observer. A run flows from
 * StartTemplateSyncExclusively to StartTemplateSync, CheckForNewTemplatesOrUpdatesAsync,
 * SyncTemplatesByPriorityAsync, SyncTemplatesWithoutErrorHandlingAsync and DownloadTemplateAsync.
 * Runs share the threadSafeAccess gate and StopTemplateUpdateTokenSource, which
 * StopBackgroundTemplateSync cancels and replaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.TemplateUpdate;
using Lorvino.Pitch.Utils.TemplateUpdate;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Threading;
using JalleRio.Windows.Core.Models.Font;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Services.Services;

namespace Lorvino.Pitch.Utils
{
    /// <summary>
    /// Dispose ends the background trigger subscription and disposes the shared stop token source,
    /// so the instance should not start syncs after it.
    /// </summary>
    public class PitchTemplateUpdater : IPitchTemplateUpdater, IDisposable
    {
        /// <summary>
        /// Retries after the first attempt, used both for the font download and for each file
        /// download, so each gets up to three attempts; DownloadMediaWithoutErrorHandlingAsync also
        /// uses it plus one (2 + 1 = 3) as the number of progress slots, one per attempt.
        /// </summary>
        private const int DownloadMediaRetryNumber = 2;
        private readonly IPitchTemplateStore templateStore;
        private readonly ITemplateService templateService;
        private readonly ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchUserAuthenticator userAuthenticator;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IThreadSafeAccess threadSafeAccess;
        private readonly IPitchCachedResourceLocator cachedResourceLocator;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IPdomServiceProvider pdomServiceProvider;
        private readonly IMediaManager mediaManager;
        private readonly IFileManager fileManager;
        private readonly IFontUpdater fontUpdater;

        /// <summary>
        /// Taken for CancellationReason.Logout in the constructor; its token is linked into every
        /// sync's token in StartTemplateSync, so cancelling that coordinator stops a running sync.
        /// </summary>
        private readonly ILocalCancellationCoordinator localCancellationCoordinator;
        /// <summary>
        /// Starts false and is set true only around SyncTemplatesByPriorityAsync in
        /// StartTemplateSync; as a BehaviorSubject it hands the current value to each new
        /// subscriber at once.
        /// </summary>
        private readonly BehaviorSubject<bool> updateInProgress;

        public PitchTemplateUpdater(
            IPitchTemplateStore templateStore,
            ITemplateService templateService,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            IConnectionHealthChecker connectionHealthChecker,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IStructuredLogging structuredLogging,
            IPitchUserAuthenticator userAuthenticator,
            ISchedulerHelper schedulerHelper,
            IThreadSafeAccess threadSafeAccess,
            IPitchCachedResourceLocator cachedResourceLocator,
            IBinaryDownloaderService binaryDownloaderService,
            IPdomServiceProvider pdomServiceProvider,
            IMediaManager mediaManager,
            IFileManager fileManager,
            IFontUpdater fontUpdater)
        {
            this.templateStore = templateStore;
            this.templateService = templateService;
            this.localCancellationCoordinatorFactory = localCancellationCoordinatorFactory;
            this.connectionHealthChecker = connectionHealthChecker;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            this.structuredLogging = structuredLogging;
            this.userAuthenticator = userAuthenticator;
            this.schedulerHelper = schedulerHelper;
            this.threadSafeAccess = threadSafeAccess;
            this.cachedResourceLocator = cachedResourceLocator;
            this.binaryDownloaderService = binaryDownloaderService;
            this.pdomServiceProvider = pdomServiceProvider;
            this.mediaManager = mediaManager;
            this.fileManager = fileManager;
            this.fontUpdater = fontUpdater;

            // The stop token source and progress subject are created before
            // ScheduleBackgroundSync, because any sync that the subscription starts reads
            // StopTemplateUpdateTokenSource.
            this.localCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.Logout);
            this.StopTemplateUpdateTokenSource = new CancellationTokenSource();
            this.updateInProgress = new BehaviorSubject<bool>(false);
            this.BackgroundSyncSubscription = this.ScheduleBackgroundSync();
        }

        /// <summary>
        /// Background runs use this source's token directly and manual runs link to it;
        /// StopBackgroundTemplateSync cancels it and swaps in a new one, so a token read before a
        /// stop stays cancelled.
        /// </summary>
        public virtual CancellationTokenSource StopTemplateUpdateTokenSource { get; set; }

        public virtual IDisposable BackgroundSyncSubscription { get; set; }

        public IObservable<bool> IsUpdateInProgressChanged
        {
            get { return this.updateInProgress; }
        }

        /// <summary>
        /// Set true before organization templates are downloaded and left true when that sync is
        /// not fully successful; set false when there were none or all were downloaded and saved.
        /// </summary>
        public virtual bool AreOrgTemplatesLeftToDownload { get; set; }

        public object downloadArgs { get; private set; }

        public virtual IDisposable ScheduleBackgroundSync()
        {
            // Only authentication results passing IsLoggedInWithValidLicenseOrLoggedOut get
            // through; each becomes true for a Login event and false otherwise, so a logout turns
            // the combined condition off.
            var loggedIn = this.userAuthenticator
                .AuthenticationResultCachedStream
                .Where(auth => auth.IsLoggedInWithValidLicenseOrLoggedOut())
                .Select(auth => auth.AuthenticationEvent == AuthenticationEvent.Login);

            // StartWith seeds the stream with the current IsOnline value so CombineLatest can emit
            // without waiting for the first status change.
            var onlineStream = this.connectionHealthChecker.StatusChanged.StartWith(this.connectionHealthChecker.IsOnline);

            // CombineLatest emits whenever either input emits, once both have a value, and only
            // true pairs pass. For example, logged in and online starts a sync, going offline
            // emits false and is dropped, and coming back online starts another sync. ObserveOn
            // moves the start onto the timer scheduler.
            var fireIterationEvents = loggedIn.CombineLatest(onlineStream, (isLoggedIn, isOnline) => isLoggedIn && isOnline)
                .Where(shouldStartTemplateUpdate => shouldStartTemplateUpdate)
                .ObserveOn(this.schedulerHelper.TimerScheduler);

            // The started task is not awaited, so triggers that arrive during a run can start
            // overlapping calls; StartTemplateSyncExclusively decides whether each one actually
            // syncs.
            return fireIterationEvents.Subscribe(_ =>
                {
                    // use exclusive (and parallel) operation without blocking
                    this.StartBackgroundTemplateSyncExclusively().Forget();
                });
        }

        /// <summary>
        /// A non-null observer marks an organization-only manual sync, which is logged as
        /// template_filter_org_only. All exceptions are caught and not rethrown. A cancellation is
        /// logged as canceled and reaches the observer only as UnavailableConnectionException when
        /// offline; if cancelled while online, the observer gets neither OnCompleted nor OnError
        /// here. Other failures are logged with their message and passed to the observer.
        /// </summary>
        public virtual async Task SyncTemplatesByPriorityAsync(CheckForTemplateUpdateOrNewTemplateResult checkResult, CancellationToken cancellationToken, IObserver<PitchOrgTemplateSyncProgress> orgTemplateSyncProgress)
        {
            var updateOrgTemplatesOnly = orgTemplateSyncProgress != null;
            try
            {
                this.LogUpdateStatus(StatusLogFieldValues.Started, updateOrgTemplatesOnly);
                await this.SyncTemplatesByPriorityWithoutErrorHandlingAsync(checkResult, cancellationToken, orgTemplateSyncProgress);
                this.LogUpdateStatus(StatusLogFieldValues.Succeeded, updateOrgTemplatesOnly);
                orgTemplateSyncProgress?.OnCompleted();
            }
            catch (Exception exception)
            {
                if (exception.IsCanceledException())
                {
                    this.LogUpdateStatus(StatusLogFieldValues.Canceled, updateOrgTemplatesOnly);
                    if (!this.connectionHealthChecker.IsOnline)
                    {
                        orgTemplateSyncProgress?.OnError(new UnavailableConnectionException());
                    }
                }
                else
                {
                    this.diagnosticsLoggingHelper.LogException(exception);
                    this.LogUpdateStatus(StatusLogFieldValues.Failed, updateOrgTemplatesOnly, exception.Message);
                    orgTemplateSyncProgress?.OnError(exception);
                }
            }
        }

        /// <summary>
        /// Organization templates are synced before public ones. Within each group,
        /// OrderByDescending on a bool puts new templates before updates. For example, [update A
        /// (org), new B (org), new C (public)] syncs B, then A, then C, and C only when no observer
        /// was given.
        /// </summary>
        public virtual async Task SyncTemplatesByPriorityWithoutErrorHandlingAsync(CheckForTemplateUpdateOrNewTemplateResult checkResult, CancellationToken cancellationToken, IObserver<PitchOrgTemplateSyncProgress> orgTemplateSyncProgress)
        {
            var existingTemplateList = checkResult.ExistingTemplateList;
            var downloadedTemplateList = checkResult.DownloadedTemplateList;

            var orgTemplatesToSync = checkResult.TemplatesToSyncList.Where(p => p.IsOrgUser).OrderByDescending(p => p.IsNewTemplate).Select(p => p.Template).ToArray();
            this.AreOrgTemplatesLeftToDownload = orgTemplatesToSync.Length > 0;
            if (this.AreOrgTemplatesLeftToDownload)
            {
                // The first progress report, 0 of N, goes out before any download so the observer
                // learns the total at once.
                orgTemplateSyncProgress?.OnNext(new PitchOrgTemplateSyncProgress
                {
                    NumberOfAlreadyDownloadedTemplates = 0,
                    NumberOfTemplatesToDownload = orgTemplatesToSync.Length
                });

                var orgTemplateSyncResult = await this.SyncTemplatesWithoutErrorHandlingAsync(orgTemplatesToSync, downloadedTemplateList, existingTemplateList, cancellationToken, orgTemplateSyncProgress);
                if (orgTemplateSyncResult.IsSuccessfulTemplateSync)
                {
                    this.AreOrgTemplatesLeftToDownload = false;
                }
                else
                {
                    this.AreOrgTemplatesLeftToDownload = true;
                    orgTemplateSyncProgress?.OnError(new Exception());
                }

                // The public pass starts from the list the organization pass returned, so
                // templates it saved are kept when the public pass saves again.
                existingTemplateList = orgTemplateSyncResult.ExistingTemplateList;
            }

            if (orgTemplateSyncProgress != null)
            {
                // If there is an observer for template update progress then we update
                // only organizational templates otherwise sync all
                return;
            }

            var publicTemplatesToSync = checkResult.TemplatesToSyncList.Where(p => !p.IsOrgUser).OrderByDescending(p => p.IsNewTemplate).Select(p => p.Template).ToArray();
            if (publicTemplatesToSync.Length > 0)
            {
                // We do not need to store the sync result as there is no new information about it we
                // didn't already have before
                await this.SyncTemplatesWithoutErrorHandlingAsync(publicTemplatesToSync, downloadedTemplateList, existingTemplateList, cancellationToken);
            }
        }

        /// <summary>
        /// Downloads templates one at a time and saves the stored list after each success, so a
        /// later failure or cancellation does not lose templates already fetched. A failed template
        /// is skipped and the loop moves on to the next one.
        /// </summary>
        public virtual async Task<PitchTemplateSyncResult> SyncTemplatesWithoutErrorHandlingAsync(TemplateWithJson[] templatesToSync, IEnumerable<TemplateWithJson> downloadedTemplateList, IEnumerable<TemplateWithJson> existingTemplateList, CancellationToken cancellationToken, IObserver<PitchOrgTemplateSyncProgress> orgTemplateSyncProgress = null)
        {
            var numberOfAlreadyDownloadedTemplates = 0;
            // The starting list holds the entries present in both the remote list and the cached
            // list, compared with TemplateWithJson's equality; it is lazy, as are the Concat
            // calls, so each save enumerates the whole chain again.
            var templatesToSave = downloadedTemplateList.Intersect(existingTemplateList);
            for (var i = 0; i < templatesToSync.Length; i++)
            {
                var syncingTemplate = templatesToSync[i];
                // The per-template observer turns that template's progress into overall progress
                // using index i and the total, and reports the count of templates completed so
                // far.
                var progressObserver = Observer.Create<double>(progress =>
                {
                    var overallProgress = progress.ToCumulativeProgress(i, templatesToSync.Length);
                    orgTemplateSyncProgress?.OnNext(new PitchOrgTemplateSyncProgress
                    {
                        NumberOfTemplatesToDownload = templatesToSync.Length,
                        NumberOfAlreadyDownloadedTemplates = numberOfAlreadyDownloadedTemplates,
                        DetailedProgress = overallProgress
                    });
                });

                // DownloadTemplateAsync returns false for ordinary failures and rethrows
                // cancellation, so only cancellation ends this loop early.
                var templateDownloadSucceeded = await this.DownloadTemplateAsync(syncingTemplate, cancellationToken, progressObserver);
                if (templateDownloadSucceeded)
                {
                    // The list grows even if the save after it fails; existingTemplateList then
                    // still points at an older object, which triggers the save after the loop.
                    templatesToSave = templatesToSave.Concat(new[] { syncingTemplate });
                    numberOfAlreadyDownloadedTemplates++;

                    // The whole downloaded list and the list to keep are passed together on every
                    // save, not just the new template.
                    var saveResult = await this.templateStore.SaveTemplatesAsync(downloadedTemplateList, templatesToSave);
                    if (saveResult)
                    {
                        orgTemplateSyncProgress?.OnNext(new PitchOrgTemplateSyncProgress
                        {
                            NumberOfTemplatesToDownload = templatesToSync.Length,
                            NumberOfAlreadyDownloadedTemplates = numberOfAlreadyDownloadedTemplates,
                            DetailedProgress = 0d.ToCumulativeProgress(numberOfAlreadyDownloadedTemplates, templatesToSync.Length)
                        });

                        // If we successfully saved the template info then we can use it as the previous downloaded template info list
                        existingTemplateList = templatesToSave;
                    }
                }
            }

            // In case of partial sync failures we try to save again to make sure that the stored template list contains the downloaded templates,
            // so in case of an unsuccessful sync iteration, we do not download the same templates all over again in the next iteration.
            if (ReferenceEquals(existingTemplateList, templatesToSave) == false)
            {
                // Runs when the last change was not saved, including when no template downloaded
                // at all, because existingTemplateList then is still the input object and not the
                // Intersect result.
                var saveResult = await this.templateStore.SaveTemplatesAsync(downloadedTemplateList, templatesToSave);
                if (saveResult)
                {
                    existingTemplateList = templatesToSave;
                }
            }

            // The last argument is true only when the final list was saved and every template
            // downloaded. For example, if 2 of 3 templates download and both saves succeed, 2 is
            // not 3, so the result reports failure and its caller keeps org templates marked as
            // left.
            return new PitchTemplateSyncResult(templatesToSync.Length, existingTemplateList, ReferenceEquals(existingTemplateList, templatesToSave) && numberOfAlreadyDownloadedTemplates == templatesToSync.Length);
        }

        /// <summary>
        /// Query the remote template list and return the template to sync (license filtered)
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Remote template info list</returns>
        public virtual async Task<CheckForTemplateUpdateOrNewTemplateResult> CheckForNewTemplatesOrUpdatesAsync(CancellationToken cancellationToken)
        {
            this.LogCheckForUpdatesStatus(StatusLogFieldValues.Started);

            // The template cache is initialized before it is loaded from below.
            this.templateStore.InitializeTemplateCache();

            var remoteTemplateList = await this.templateService.DownloadTemplatesJson(cancellationToken);

            // A failed download is an error, not an empty list, so the stored list is kept and a
            // manual caller is told the sync failed.
            if (remoteTemplateList == null)
            {
                this.LogCheckForUpdatesStatus(StatusLogFieldValues.Failed);
                throw new TemplateDownloadFailedException(TemplateService.TemplatesJsonUrl, this.cachedResourceLocator.GetTemplatesJsonPath());
            }

            // A missing cache counts as empty, so every remote template becomes new; duplicate Ids
            // in the cache would make ToDictionary throw.
            var existingTemplateList = (await this.templateStore.LoadCachedTemplates() ?? Enumerable.Empty<TemplateWithJson>()).ToDictionary(p => p.Id);

            // With a cached v3, a remote v4 is an update, a remote v3 goes to the thumbnail check
            // and a remote v2 is neither. Only new or updated entries are kept; a non-blank OrgId
            // marks an organization template.
            var templatesToSyncList = remoteTemplateList.Select(remoteTemplate => new PitchTemplateSyncInfo
            {
                IsNewTemplate = !existingTemplateList.ContainsKey(remoteTemplate.Id),
                IsUpdateAvailable = existingTemplateList.TryGetValue(remoteTemplate.Id, out var existingTemplate) && remoteTemplate.Version > existingTemplate.Version,
                IsOrgUser = !string.IsNullOrWhiteSpace(remoteTemplate.OrgId),
                Template = remoteTemplate,
            }).Where(syncInfo => syncInfo.IsNewTemplate || syncInfo.IsUpdateAvailable).ToArray();

            // This query is lazy and runs later against the same dictionary, when
            // StartTemplateSync calls Any and when the thumbnails are downloaded.
            var templateForThumnailDownloadCheckList = remoteTemplateList.Where(remoteTemplate =>
                existingTemplateList.TryGetValue(remoteTemplate.Id, out var existingTemplate) && remoteTemplate.Version == existingTemplate.Version);

            // Logs how many organization and public templates need syncing before the result is
            // returned.
            this.structuredLogging
                .Create(ActionLogFieldValues.template_sync_activated, ObjectLogFieldValues.templates_list, TriggerLogFieldValues.system)
                .WithField("template_org_updated_count", templatesToSyncList.Count(x => x.IsOrgUser))
                .WithField("template_public_updated_count", templatesToSyncList.Count(x => x.IsOrgUser == false))
                .Log();
            this.LogCheckForUpdatesStatus(StatusLogFieldValues.Succeeded);

            return new CheckForTemplateUpdateOrNewTemplateResult(templatesToSyncList, remoteTemplateList.ToArray(), existingTemplateList.Values, templateForThumnailDownloadCheckList);
        }

        /// <summary>
        /// Passes no observer, so the whole sync runs, both organization and public templates,
        /// using the shared stop token source.
        /// </summary>
        public virtual async Task StartBackgroundTemplateSyncExclusively()
        {
            await this.StartTemplateSyncExclusively(null, this.StopTemplateUpdateTokenSource);
        }

        /// <summary>
        /// When the gate does not grant a state change, no sync runs and a manual observer simply
        /// completes; the granted access is released when the using block disposes it, after the
        /// sync ends.
        /// </summary>
        public virtual async Task StartTemplateSyncExclusively(IObserver<PitchOrgTemplateSyncProgress> orgTemplateSyncProgress, CancellationTokenSource cts)
        {
            using (var exclusiveAccess = this.threadSafeAccess.RequestStateChange())
            {
                if (exclusiveAccess.CanChangeState)
                {
                    await this.StartTemplateSync(orgTemplateSyncProgress, cts);
                }
                else
                {
                    orgTemplateSyncProgress?.OnCompleted();
                }
            }
        }

        /// <summary>
        /// Offline runs end at once, with UnavailableConnectionException for a manual observer. The
        /// linked token is cancelled by either the given source or the logout coordinator.
        /// Exceptions from the update check, such as a failed list download, are not caught here
        /// and reach the caller.
        /// </summary>
        public virtual async Task StartTemplateSync(IObserver<PitchOrgTemplateSyncProgress> orgTemplateSyncProgress, CancellationTokenSource cts)
        {
            if (!this.connectionHealthChecker.IsOnline)
            {
                orgTemplateSyncProgress?.OnError(new UnavailableConnectionException());
                return;
            }

            using (var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, this.localCancellationCoordinator.Token))
            {
                var checkForUpdateResult = await this.CheckForNewTemplatesOrUpdatesAsync(tokenSource.Token);

                // Thumbnails are checked for templates whose version has not changed; this runs
                // through IgnoreAllErrors and comes before the template downloads.
                if (checkForUpdateResult.TemplateThumbnailsToCheck.Any())
                {
                    await this.DownloadThumbnailsIfNotPresent(checkForUpdateResult.TemplateThumbnailsToCheck, tokenSource.Token).IgnoreAllErrors();
                }

                // With nothing to sync, the observer completes and the remote list is saved as
                // both arguments through IgnoreAllErrors; updateInProgress is not raised in this
                // case.
                if (checkForUpdateResult.TemplatesToSyncList.Length == 0)
                {
                    orgTemplateSyncProgress?.OnCompleted();
                    await this.templateStore.SaveTemplatesAsync(checkForUpdateResult.DownloadedTemplateList, checkForUpdateResult.DownloadedTemplateList)
                        .IgnoreAllErrors();
                    return;
                }

                // SyncTemplatesByPriorityAsync catches its own exceptions, so the flag returns to
                // false after a failed or cancelled sync too.
                this.updateInProgress.OnNext(true);
                await this.SyncTemplatesByPriorityAsync(checkForUpdateResult, tokenSource.Token, orgTemplateSyncProgress);
                this.updateInProgress.OnNext(false);
            }
        }

        /// <summary>
        /// Download the template assets to a temp directory then copy them to their original location
        /// </summary>
        /// <param name="template">Template to download</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="progressObserver">Template asset downloading related progress</param>
        /// <returns>Complete for successful template download, otherwise exception of some type</returns>
        public virtual async Task<bool> DownloadTemplateAsync(Template template, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            try
            {
                // Assets with a null entry or an empty name are skipped. Cancellation is checked
                // before each download, so a cancel stops the loop between assets.
                var assetInfos = this.templateStore.GetAssetInfos(template);
                for (var i = 0; i < assetInfos.Length; i++)
                {
                    var currentAsset = assetInfos[i];
                    if (string.IsNullOrEmpty(currentAsset?.Name))
                    {
                        continue;
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                    // The main asset's own file fills the first half of its progress slot, and its
                    // fonts and media fill the second half; other assets use the whole slot. For
                    // example, the main file at 60 reports 30, and media at 40 reports 50 + 0.5 ×
                    // 40 = 70.
                    var mainAssetDownloadPercentage = currentAsset.AssetType == TemplateAssetType.MainAsset ? 0.5 : 1;
                    var mainAssetDownloadProgressObserver = Observer.Create<double>(progress =>
                    {
                        progressObserver.NotifyProgress(mainAssetDownloadPercentage * progress, i, assetInfos.Length);
                    });
                    await this.DownloadNonMediaAssetAsync(currentAsset, cancellationToken, mainAssetDownloadProgressObserver);

                    // Fonts and media are read from the main asset file, so they can only be
                    // fetched after that file has downloaded to info.Path.
                    if (currentAsset.AssetType == TemplateAssetType.MainAsset)
                    {
                        var fontFilesProgressObserver = Observer.Create<double>(progress =>
                        {
                            progressObserver.NotifyProgress(mainAssetDownloadPercentage * 100 + (1 - mainAssetDownloadPercentage) * progress, i, assetInfos.Length);
                        });
                        await this.DownloadFontAndMediaFilesAsync(currentAsset, cancellationToken, fontFilesProgressObserver);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                // Only TemplateDownloadFailedException gets the detailed log, with template id,
                // theme, version, its non-retryable error code and any missing font names.
                if (exception is TemplateDownloadFailedException typedException)
                {
                    this
                        .structuredLogging
                        .Create(ActionLogFieldValues.template_sync_activated, ObjectLogFieldValues.templates_list, TriggerLogFieldValues.push)
                        .AddField("template_id", template.TemplateId)
                        .AddField("theme_id", template.ThemeId)
                        .AddField("template_version", template.Version)
                        .WithConditionalErrorCode(typedException.NotRetryableErrorCodeToLog)
                        .WithConditionalStringField("fontname", typedException.MissingFontNames)
                        .LogError();
                }

                // The template is deleted through the store on every failure, cancellation
                // included, before the error is rethrown or false is returned.
                this.templateStore.DeleteTemplate(template);

                // Cancellation is rethrown so the sync loop stops; any other failure is logged and
                // turned into false so the next template can still be tried.
                if (exception.IsCanceledException())
                {
                    throw;
                }

                this.diagnosticsLoggingHelper.LogException(exception);
                return false;
            }
            finally
            {
                // The progress observer is completed on success, failure and cancellation alike.
                progressObserver.OnCompleted();
            }
        }

        /// <summary>
        /// The downloaded main asset text is parsed into a pdom that lists the font file names and
        /// media assets. A null parse result fails the template before any font or media download.
        /// Fonts must succeed before media is downloaded.
        /// </summary>
        public virtual async Task DownloadFontAndMediaFilesAsync(TemplateAssetInfo info, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var data = this.fileManager.ReadTextFile(info.Path);
            var pdom = this.pdomServiceProvider.ParseXml(data);
            if (pdom == null)
            {
                throw new TemplateDownloadFailedException("parse_xml_failed");
            }

            // This policy has no predicate, so every exception from DownloadFontsAsync, including
            // TemplateDownloadFailedException, gets up to two retries.
            await Policy
                .Handle<Exception>()
                .RetryAsync(DownloadMediaRetryNumber)
                .ExecuteAsync(token => this.DownloadFontsAsync(pdom.FontFileNames, token), cancellationToken);

            await this.DownloadMediaFilesAsync(pdom.MediaAssets, cancellationToken, progressObserver);
        }

        /// <summary>
        /// Throws when the font updater reports failure. ExceptWith changes the result's own set in
        /// place to drop names that were downloaded. For example, missing {A, B, C} and downloaded
        /// {B} throws with {A, C}.
        /// </summary>
        public virtual async Task DownloadFontsAsync(string[] fontFileNames, CancellationToken cancellationToken)
        {
            var fontUpdateResult = await this.fontUpdater.DownloadMissingFontsAsync(fontFileNames, cancellationToken);
            if (fontUpdateResult.IsSucceeded == false)
            {
                fontUpdateResult.MissingFontNames.ExceptWith(fontUpdateResult.DownloadedFontNames);
                throw new TemplateDownloadFailedException(fontUpdateResult.MissingFontNames);
            }
        }

        /// <summary>
        /// Download videoMediaAssets with every retry
        /// </summary>
        /// <param name="mediaAssets">Contains all media in pdom</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="progressObserver">Progress observer</param>
        /// <returns>Task</returns>
        public virtual async Task DownloadMediaFilesAsync(MediaAsset[] mediaAssets, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            // Files go into the one shared media folder under names from CreateMediaEntity, and
            // assets are handled in order with a cancellation check before each.
            var folder = this.cachedResourceLocator.GetTemplatesMediaFolderPath();
            for (var i = 0; i < mediaAssets.Length; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var currentAsset = mediaAssets[i];
                var onlineThumbnailUrl = (currentAsset as VideoMediaAsset)?.OnlineThumbnailUrl;

                var isYoutube = currentAsset is YouTubeVideoMediaAsset;
                if (string.IsNullOrEmpty(onlineThumbnailUrl) == false)
                {
                    // A YouTube asset's slot is its thumbnail alone; another video splits its
                    // slot, thumbnail 0–50 and file 50–100. Thumbnail failures are ignored, while
                    // a failure on the main file propagates and fails the template.
                    var progressPercentage = isYoutube ? 1 : 0.50;
                    var progress = Observer.Create<double>(p => progressObserver.NotifyProgress(p * progressPercentage, i, mediaAssets.Length));
                    var entity = this.mediaManager.CreateMediaEntity(onlineThumbnailUrl);
                    await this
                        .DownloadMediaWithRetryAsync(entity.Url, Path.Combine(folder, entity.FileName), cancellationToken, progress, false)
                        .IgnoreAllErrors();
                }

                if (isYoutube == false)
                {
                    // Without a thumbnail the file fills the whole slot, from 0 to 100; with one
                    // it fills 50 to 100. For example, p = 20 gives 50 + 20 × 0.5 = 60.
                    var progressPercentage = string.IsNullOrEmpty(onlineThumbnailUrl) ? 1 : 0.50;
                    var progress = Observer.Create<double>(p => progressObserver.NotifyProgress((1 - progressPercentage) * 100 + p * progressPercentage, i, mediaAssets.Length));
                    var entity = this.mediaManager.CreateMediaEntity(currentAsset.OnlineAssetUrl);
                    await this.DownloadMediaWithRetryAsync(entity.Url, Path.Combine(folder, entity.FileName), cancellationToken, progress, false);
                }
            }
        }

        /// <summary>
        /// Passes true for the ETag check, so an existing file is not skipped by the file-exists
        /// check and always goes through the downloader, which is given CheckS3ETag.
        /// </summary>
        public virtual async Task DownloadNonMediaAssetAsync(TemplateAssetInfo assetInfo, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            await this.DownloadMediaWithRetryAsync(assetInfo.OnlineUrl, assetInfo.Path, cancellationToken, progressObserver, true);
        }

        /// <summary>
        /// Download the media file and retry if there is an error with http.
        /// </summary>
        /// <param name="url">Media file url in web</param>
        /// <param name="target">Where to store the media file on user's computer</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="progressObserver">Download progress</param>
        /// <param name="checkS3EtagForExistingFile">If true then we use a webrequest to check whether the file has been changed (only needed for assets other than media assets because we don't want to do this for every media asset so we rely on the file size that is accessible from the pdom file)</param>
        /// <returns>Complete of the asset is successfully downloaded, error if the was a download error</returns>
        public virtual async Task DownloadMediaWithRetryAsync(string url, string target, CancellationToken cancellationToken, IObserver<double> progressObserver, bool checkS3EtagForExistingFile)
        {
            // This exception is thrown before the retry policy is built, so bad arguments are
            // never retried.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(target))
            {
                throw new ArgumentNullException();
            }

            // For media, an existing target file counts as already downloaded and reports 100
            // without any network call.
            if (!checkS3EtagForExistingFile && this.fileManager.FileExists(target))
            {
                progressObserver.OnNext(100);
                return;
            }

            // One DownloadArgs is shared by every attempt; each attempt sets its ProgressHandler
            // again.
            var downloadArgs = new DownloadArgs(url, target)
            {
                CancellationToken = cancellationToken,
                UseTemporaryFile = true,
                CheckS3ETag = checkS3EtagForExistingFile
            };

            // Polly's onRetry stores the retry number (1, then 2) before the next execution, so
            // each attempt reads its own number: 0 first, then 1 and 2.
            var retryAttempt = 0;
            await Policy
                .Handle<Exception>(this.IsRetryableException)
                .RetryAsync(DownloadMediaRetryNumber, (e, attempt) => retryAttempt = attempt)
                .ExecuteAsync(token => this.DownloadMediaWithoutErrorHandlingAsync(downloadArgs, progressObserver, retryAttempt), cancellationToken);
        }

        /// <summary>
        /// Cancellation and a TemplateDownloadFailedException carrying a non-retryable error code
        /// are not retried; any other exception, including ArgumentNullException, is.
        /// </summary>
        public virtual bool IsRetryableException(Exception exception)
        {
            if (exception.IsCanceledException())
            {
                return false;
            }

            var errorInfo = exception as TemplateDownloadFailedException;
            if (errorInfo != null && string.IsNullOrEmpty(errorInfo.NotRetryableErrorCodeToLog) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Progress is spread over the attempts, one slot each, and a failed attempt fills its own
        /// slot to 100 before throwing, so a retry continues in the next slot. The thrown exception
        /// carries the downloader result, which IsRetryableException then checks.
        /// </summary>
        public async Task DownloadMediaWithoutErrorHandlingAsync(DownloadArgs downloadArgs, IObserver<double> progressObserver, int retryAttempt)
        {
            downloadArgs.CancellationToken.ThrowIfCancellationRequested();

            downloadArgs.ProgressHandler = progress => progressObserver.NotifyProgress(progress.ProgressValue, retryAttempt, DownloadMediaRetryNumber + 1);
            var result = await this.binaryDownloaderService.DownloadMediaAsync(downloadArgs);
            if (result.Succeeded())
            {
                progressObserver.OnNext(100);
            }
            else
            {
                progressObserver.NotifyProgress(100, retryAttempt, DownloadMediaRetryNumber + 1);
                throw new TemplateDownloadFailedException(downloadArgs.Url, downloadArgs.DownloadFilePath, result);
            }
        }

        public virtual async Task DownloadThumbnailsIfNotPresent(IEnumerable<TemplateWithJson> templateThumbnailsToCheck, CancellationToken cancellationToken)
        {
            foreach (var template in templateThumbnailsToCheck)
            {
                // Thumbnails download one after another with the ETag check, and the first failure
                // ends the loop, so later thumbnails wait for a later run. The new Subject has no
                // subscribers, so progress is dropped.
                var thumbnailInfo = this.templateStore.GetThumnailInfo(template);

                await this.DownloadNonMediaAssetAsync(thumbnailInfo, cancellationToken, new Subject<double>());
            }
        }

        public virtual void Dispose()
        {
            // The stop token source is disposed without being cancelled here.
            this.BackgroundSyncSubscription?.Dispose();
            this.StopTemplateUpdateTokenSource.Dispose();
        }

        /// <summary>
        /// Stop the periodic template downloader
        /// </summary>
        public virtual void StopBackgroundTemplateSync()
        {
            // The trigger is removed first so no new background run starts, then the current token
            // is cancelled to stop running background and linked manual syncs. The source is
            // replaced inside the ProhibitStateChange scope of the same gate that syncs request,
            // so later runs get a new token that is not cancelled.
            this.BackgroundSyncSubscription?.Dispose();
            this.BackgroundSyncSubscription = null;

            this.StopTemplateUpdateTokenSource.Cancel();

            using (this.threadSafeAccess.ProhibitStateChange())
            {
                this.StopTemplateUpdateTokenSource.Dispose();
                this.StopTemplateUpdateTokenSource = new CancellationTokenSource();
            }
        }

        public void ResumeBackgroundTemplateSync()
        {
            // One sync starts at once and the trigger is subscribed again; both go through the
            // exclusive gate, so a trigger that fires right away can meet a run already in
            // progress.
            this.StartBackgroundTemplateSyncExclusively().Forget();
            this.BackgroundSyncSubscription = this.ScheduleBackgroundSync();
        }

        public IObservable<PitchOrgTemplateSyncProgress> StartManualOrgOnlyTemplateSync(CancellationTokenSource cts)
        {
            // Each subscription links the caller's token with the stop token current at that
            // moment, and Observable.Using disposes the linked source when the subscription ends.
            // Passing the observer through makes the sync organization-only.
            return Observable.Using(
                () => CancellationTokenSource.CreateLinkedTokenSource(cts.Token, this.StopTemplateUpdateTokenSource.Token),
                linkedCts => Observable.Create<PitchOrgTemplateSyncProgress>(
                    observer => this.StartTemplateSyncExclusively(observer, linkedCts)));
        }

        private void LogUpdateStatus(StatusLogFieldValues status, bool onlyOrgTemplate, string errorCode = null)
        {
            // errorCode receives exception.Message on failure, and WithConditionalErrorCode
            // attaches it only when it is given.
            this
                .structuredLogging
                .Create(ActionLogFieldValues.template_sync_initiated, ObjectLogFieldValues.templates_list, TriggerLogFieldValues.system)
                .AddField("template_filter_org_only", onlyOrgTemplate)
                .WithConditionalErrorCode(errorCode)
                .LogWithStatus(status);
        }

        private void LogCheckForUpdatesStatus(StatusLogFieldValues status, string errorCode = null)
        {
            this
                .structuredLogging
                .Create(ActionLogFieldValues.template_check_for_sync_initiated, ObjectLogFieldValues.templates_list, TriggerLogFieldValues.system)
                .WithConditionalErrorCode(errorCode)
                .LogWithStatus(status);
        }
    }
}
