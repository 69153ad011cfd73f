/*
 * Builds the predicate-to-state table that the base lookup consults to pick an editor's starting
 * display state from the opening arguments. Each key tests the context and each value gives the
 * state for that match. The entries cover newly created or already opened tabs, pending uploads,
 * local documents and deletes in progress or failed. They then cover missing or outdated downloads
 * and remote changes, with an offline entry last.
 */
using System;
using System.Collections.Generic;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchInitialEditorStateLookup : InitialEditorStateLookup
    {
        public PitchInitialEditorStateLookup(IConnectionHealthChecker connectionHealthChecker,
                                             ISyncCommandManager syncCommandManager)
            : base(connectionHealthChecker, syncCommandManager)
        {
        }

        /// <summary>
        /// A new dictionary is built on every call, and its keys are distinct lambda instances. The
        /// predicates are not mutually exclusive. For example, an online context whose
        /// NextSyncAction is Upload and whose descriptor is currently local matches both the upload
        /// entry and the local entry. The upload entry yields UploadForCopy and the local entry
        /// yields the loading state.
        /// </summary>
        public override Dictionary<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>> Initialize()
        {
            // The four IsOlderVersionDownloaded entries split on CanEdit and IsOnline. Editable
            // online gives Download, editable offline gives OsDownloadOnlineOnly, read-only online
            // gives DownloadFromPreview, and read-only offline gives the view model's loading
            // state. NextSyncAction Download while online is treated as a VersionConflictError.
            return new Dictionary<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>>
            {
                // NEWLY CREATED OR EDITOR TAB IS ALREADY OPENED
                {
                    ctx => ctx.OpeningMode == LorvinoOpeningMode.CreateLorvino ||
                           ctx.OpeningMode == LorvinoOpeningMode.NewTabInPresenterMode,
                    ctx => ctx.EditorViewModel.LorvinoLoadingDisplayState
                },
                {
                    ctx => ctx.NextSyncAction == SyncAction.Upload && ctx.IsOnline,
                    ctx => EditorDisplayState.UploadForCopy
                },
                {
                    ctx => LorvinoDescriptorExtensions.IsCurrentlyLocal(ctx.LorvinoDescriptor),
                    ctx => ctx.EditorViewModel.LorvinoLoadingDisplayState
                },
                {
                    ctx => ctx.SyncAction == SyncAction.Delete && ctx.SyncStatus == SyncStatus.Loading,
                    ctx => EditorDisplayState.DeleteInProgress
                },
                {
                    ctx => ctx.SyncAction == SyncAction.Delete && ctx.SyncStatus == SyncStatus.Error,
                    _ => EditorDisplayState.DeleteError
                },
                {
                    ctx => ctx.IsNotDownloaded && ctx.IsOnline, _ => EditorDisplayState.Download
                },
                {
                    ctx => ctx.NextSyncAction == SyncAction.Download && ctx.IsOnline,
                    _ => EditorDisplayState.VersionConflictError
                },
                {
                    ctx => ctx.IsOlderVersionDownloaded && ctx.CanEdit && ctx.IsOnline,
                    _ => EditorDisplayState.Download
                },
                {
                    ctx => ctx.IsOlderVersionDownloaded && ctx.CanEdit && !ctx.IsOnline,
                    _ => EditorDisplayState.OsDownloadOnlineOnly
                },
                {
                    ctx => ctx.IsOlderVersionDownloaded && !ctx.CanEdit && ctx.IsOnline,
                    _ => EditorDisplayState.DownloadFromPreview
                },
                {
                    ctx => ctx.IsOlderVersionDownloaded && !ctx.CanEdit && !ctx.IsOnline,
                    ctx => ctx.EditorViewModel.LorvinoLoadingDisplayState
                },
                {
                    ctx => !ctx.IsOnline, ctx => ctx.EditorViewModel.LorvinoLoadingDisplayState
                }
            };
        }
    }
}
