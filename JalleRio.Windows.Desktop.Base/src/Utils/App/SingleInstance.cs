using System;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Keeps one running instance of a program per user. The first instance holds a named mutex
    /// and listens on a named pipe; a later launch finds the mutex, asks the running instance's
    /// windows to come to the front (<see cref="WM_BRINGTOFRONT"/>), may hand it a string (e.g.
    /// a lorvino: link) through the pipe, and exits. Strings received by the running instance come
    /// out of <see cref="StringDataReceived"/>.
    /// </summary>
    public class SingleInstance : IDisposable
    {
        private const int HWND_BROADCAST = 0xffff;
        private const int ConnectTimeoutMilliseconds = 3000;
        private static readonly Lazy<int> BringToFrontMessage = new Lazy<int>(RegisterBringToFrontMessage);
        private static readonly Subject<string> StringDataSubject = new Subject<string>();

        private readonly string mutexName;
        private readonly string pipeName;
        private readonly CancellationTokenSource listenCancellation = new CancellationTokenSource();
        private Mutex mutex;
        private Task listenTask;

        /// <param name="uniqueId">The program's id, the same for every launch.</param>
        /// <param name="applicationName">The program's name, part of the pipe and mutex names.</param>
        public SingleInstance(string uniqueId, string applicationName)
        {
            var name = $"{applicationName}-{uniqueId}-{Environment.UserName}".Replace('\\', '_').Replace(' ', '_');
            mutexName = name;
            pipeName = name + "-pipe";
        }

        /// <summary>
        /// The window message a later launch broadcasts so that the running instance shows its
        /// main window.
        /// </summary>
        public static int WM_BRINGTOFRONT => BringToFrontMessage.Value;

        /// <summary>
        /// Strings handed over by later launches, on a background thread.
        /// </summary>
        public static IObservable<string> StringDataReceived => StringDataSubject;

        /// <summary>
        /// True when this is the only instance (it then starts listening for later launches);
        /// false when another instance runs (which is then asked to come to the front).
        /// </summary>
        public virtual bool CheckAndNotify()
        {
            mutex = new Mutex(false, mutexName, out var createdNew);
            if (createdNew)
            {
                listenTask = Task.Run(() => ListenAsync(listenCancellation.Token));
                return true;
            }

            mutex.Dispose();
            mutex = null;
            NotifyRunningInstance();
            return false;
        }

        /// <summary>
        /// Hands the string to the running instance. Returns false when none could be reached.
        /// </summary>
        public virtual bool SendStringDataToRunningInstance(string data)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeoutMilliseconds);
                    var bytes = Encoding.UTF8.GetBytes(data ?? string.Empty);
                    client.Write(bytes, 0, bytes.Length);
                    client.Flush();
                    return true;
                }
            }
            catch (Exception e) when (e is IOException || e is TimeoutException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        protected virtual void NotifyRunningInstance()
        {
            try
            {
                PostMessage((IntPtr)HWND_BROADCAST, WM_BRINGTOFRONT, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // No window messages outside Windows; the hand-over through the pipe still works.
            }
        }

        private async Task ListenAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    using (cancellationToken.Register(server.Dispose))
                    {
                        await server.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                        using (var reader = new StreamReader(server, Encoding.UTF8))
                        {
                            var data = await reader.ReadToEndAsync().ConfigureAwait(false);
                            if (!string.IsNullOrEmpty(data))
                            {
                                StringDataSubject.OnNext(data);
                            }
                        }
                    }
                }
                catch (Exception) when (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                catch (IOException)
                {
                    // A launch that broke off mid-way; wait for the next one.
                }
            }
        }

        private static int RegisterBringToFrontMessage()
        {
            try
            {
                return RegisterWindowMessage("JalleRio.Windows.Desktop.WM_BRINGTOFRONT");
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Outside Windows there are no window messages; a value no window ever receives.
                return -1;
            }
        }

        public virtual void Dispose()
        {
            listenCancellation.Cancel();
            try
            {
                listenTask?.Wait(ConnectTimeoutMilliseconds);
            }
            catch (AggregateException)
            {
            }

            mutex?.Dispose();
            mutex = null;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
    }
}
