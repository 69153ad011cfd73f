using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Probes the backend's base URL at once and then at a fixed interval. Any HTTP answer, even
    /// an error status, counts as online; no answer within the timeout counts as offline.
    /// </summary>
    public class ConnectionHealthChecker : IConnectionHealthChecker, IDisposable
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(10);

        private readonly IConnectionHealthCheckerUrlProvider urlProvider;
        private readonly HttpClient httpClient = new HttpClient { Timeout = ProbeTimeout };
        private readonly Subject<bool> statusChanged = new Subject<bool>();
        private readonly object gate = new object();
        private readonly IDisposable checks;
        /// <summary>
        /// Offline until the first probe answers.
        /// </summary>
        private bool isOnline;

        public ConnectionHealthChecker(IConnectionHealthCheckerUrlProvider urlProvider, ISchedulerHelper schedulerHelper)
        {
            this.urlProvider = urlProvider;
            // Concat keeps one probe at a time: a slow probe delays the next one.
            checks = Observable.Timer(TimeSpan.Zero, CheckInterval, schedulerHelper.TimerScheduler)
                .Select(_ => Observable.FromAsync(CheckAsync))
                .Concat()
                .Subscribe();
        }

        public bool IsOnline
        {
            get
            {
                lock (gate)
                {
                    return isOnline;
                }
            }
        }

        public IObservable<bool> StatusChanged => statusChanged;

        public void Dispose()
        {
            checks.Dispose();
            httpClient.Dispose();
        }

        private async Task CheckAsync()
        {
            var online = await ProbeAsync();
            lock (gate)
            {
                if (online == isOnline)
                {
                    return;
                }

                isOnline = online;
                statusChanged.OnNext(online);
            }
        }

        private async Task<bool> ProbeAsync()
        {
            try
            {
                using (await httpClient.GetAsync(urlProvider.HealthCheckUrl, HttpCompletionOption.ResponseHeadersRead))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
