/*
 * Background template sync that can be stopped and resumed, plus a manual org-only sync that
 * reports its progress as an observable; disposable.
 */
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.TemplateUpdate;
using JalleRio.Windows.Core.Utilities.Logger;
using System;
using System.Threading;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchTemplateUpdater : IDisposable
    {
        IObservable<bool> IsUpdateInProgressChanged { get; }

        void StopBackgroundTemplateSync();

        void ResumeBackgroundTemplateSync();

        /// <summary>
        /// Receives the CancellationTokenSource itself rather than just a token, so the
        /// implementation can cancel it as well as observe it.
        /// </summary>
        IObservable<PitchOrgTemplateSyncProgress> StartManualOrgOnlyTemplateSync(CancellationTokenSource cts);

        bool AreOrgTemplatesLeftToDownload { get; }
    }
}
