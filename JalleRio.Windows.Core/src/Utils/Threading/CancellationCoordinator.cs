using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;

namespace JalleRio.Windows.Core.Utils.Threading
{
    /// <summary>
    /// The program-wide cancellations, one per <see cref="CancellationReason"/>, and the local
    /// coordinators that follow them (register this one instance under both interfaces).
    /// <see cref="Cancel"/> cancels the reason's current token, disposes what was registered
    /// for it and starts a new round, so a coordinator kept for a long time (e.g. for logout)
    /// serves the next session with a fresh token. <see cref="Dispose"/> (at exit) cancels every
    /// reason for good: tokens read afterwards are cancelled and objects registered afterwards
    /// are disposed at once.
    /// </summary>
    public class CancellationCoordinator : IGlobalCancellationCoordinator, ILocalCancellationCoordinatorFactory, IDisposable
    {
        private readonly object gate = new object();
        private readonly Dictionary<CancellationReason, Round> rounds = new Dictionary<CancellationReason, Round>();
        private bool isDisposed;

        public ILocalCancellationCoordinator GetLocalCancellationCoordinator(CancellationReason reason)
        {
            return new LocalCancellationCoordinator(this, reason);
        }

        public void Cancel(CancellationReason reason)
        {
            Round ended;
            lock (gate)
            {
                if (isDisposed || !rounds.TryGetValue(reason, out ended))
                {
                    return;
                }

                rounds.Remove(reason);
            }

            ended.End();
        }

        public void Dispose()
        {
            List<Round> ended;
            lock (gate)
            {
                if (isDisposed)
                {
                    return;
                }

                isDisposed = true;
                ended = rounds.Values.ToList();
            }

            ended.ForEach(round => round.End());
        }

        internal CancellationToken GetToken(CancellationReason reason)
        {
            lock (gate)
            {
                return isDisposed ? new CancellationToken(true) : GetRound(reason).Source.Token;
            }
        }

        internal void Register(CancellationReason reason, IDisposable disposable)
        {
            lock (gate)
            {
                if (!isDisposed)
                {
                    GetRound(reason).Disposables.Add(disposable);
                    return;
                }
            }

            disposable.Dispose();
        }

        private Round GetRound(CancellationReason reason)
        {
            if (!rounds.TryGetValue(reason, out var round))
            {
                round = new Round();
                rounds[reason] = round;
            }

            return round;
        }

        private class Round
        {
            public CancellationTokenSource Source { get; } = new CancellationTokenSource();

            public List<IDisposable> Disposables { get; } = new List<IDisposable>();

            /// <summary>
            /// The source is not disposed: tokens taken from it stay usable (cancelled).
            /// </summary>
            public void End()
            {
                Source.Cancel();
                foreach (var disposable in Disposables)
                {
                    disposable.Dispose();
                }
            }
        }
    }
}
