/*
 * Gives each export test a fresh folder under the system temp path that acts as the user's
 * storage, with a real media store, media manager, document service and presentation store wired
 * onto it. The folder is its own path provider, so every path those classes derive from it lands
 * inside it, and Dispose removes the whole tree.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Pdom;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Lorvino;

namespace Lorvino.Tests.Export
{
    /// <summary>
    /// A temporary user storage with the program's own store and media classes over it, offline.
    /// </summary>
    internal sealed class ExportTestFolder : IUserStoragePathProvider, IConnectionHealthChecker, IDisposable
    {
        public ExportTestFolder()
        {
            // The Guid's N format gives 32 hex digits without hyphens, so each instance gets a
            // folder of its own.
            LorvinoStorageRoot = Path.Combine(Path.GetTempPath(), "lorvino-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(LorvinoStorageRoot);
            // FileManager's property initializer has already run before this constructor body, so
            // the store and the media classes get a live instance.
            MediaStore = new MediaStore(this, FileManager);
            MediaManager = new PitchMediaManager(MediaStore, new HashProvider(), null, this, new PitchUrlRewriter());
            Pdom = new PdomServiceProvider(MediaManager);
            Store = new PitchLorvinoStore(null, FileManager, new SerializationHelper(), Pdom, MediaManager, this, null, null,
                new KeyGenerator(), new RobustFileManager(), null, null);
        }

        public FileManager FileManager { get; } = new FileManager();
        /// <summary>
        /// A new logger is made on each read, and each one writes to the same log.txt in the
        /// folder.
        /// </summary>
        public FileLogger Logger => new FileLogger(Path.Combine(LorvinoStorageRoot, "log.txt"));
        public StructuredLogging Logging => new StructuredLogging(Logger);
        public MediaStore MediaStore { get; }
        public PitchMediaManager MediaManager { get; }
        public PdomServiceProvider Pdom { get; }
        public PitchLorvinoStore Store { get; }

        public string LorvinoStorageRoot { get; }
        // With its separator, as the diagnostic package cuts the folder off the files' paths (Windows paths there).
        public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value) + Path.DirectorySeparatorChar;
        public string GetPrezisContentPath() => LorvinoStorageRoot;
        public TemporaryFile GetTemporaryFile() => new TemporaryFile(Path.Combine(LorvinoStorageRoot, "tmp", Guid.NewGuid().ToString("N")));

        /// <summary>
        /// Reported offline with a status stream that never emits, so the classes built over this
        /// folder see no connection at any point.
        /// </summary>
        public bool IsOnline => false;
        public IObservable<bool> StatusChanged => Observable.Never<bool>();

        public void Dispose()
        {
            Directory.Delete(LorvinoStorageRoot, true);
        }
    }
}
