namespace Lorvino.Bluetooth
{
    using System.Threading;
    using JalleRio.Windows.Common.Utils;

    internal sealed partial class BluetoothSession
    {
        /// <summary>
        /// Runs once, also when both a native callback and the owner dispose the session: the
        /// watcher is unhooked before it is stopped, so its own Stopped event is not handled.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref this.isDisposed, CALLED) == CALLED)
            {
                return;
            }

            if (this.advertismentWatcher != null)
            {
                this.advertismentWatcher.Received -= this.AdvertismentWatcher_Received;
                this.advertismentWatcher.Stopped -= this.AdvertismentWatcher_Stopped;
                this.advertismentWatcher.Stop();
            }

            this.availibilityCheck?.Dispose();
            this.sessionSubscriptions.DisposeAll();
            this.sessionSubscriptions.Clear();
            this.timeoutCancellationSource.Cancel();
            this.clicker.Dispose();
        }
    }
}
