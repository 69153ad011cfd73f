/*
 * Gathers a snapshot of the machine's memory, storage, Windows edition, display adapters and CPU,
 * mostly through WMI queries, and returns it as one serialized string. The first call to
 * GetInformation or Initialize runs each collector in turn and then serializes the instance. The
 * Lazy wrapper caches that string, so later calls return it unchanged even if the properties are
 * edited afterwards. Each collector catches its own exceptions, so one failing query only nulls
 * its own result and does not stop the rest.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using Newtonsoft.Json;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    public class SystemInfoProvider : ISystemInfoProvider
    {
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly ISerializationHelper serializationHelper;
        /// <summary>
        /// Bytes per mebibyte (2^20) and, below, per gibibyte (2^30); the byte counts WMI returns
        /// are divided by these.
        /// </summary>
        private const double dividerToMB = 1048576;
        private const double dividerToGB = 1073741824;

        public SystemInfoProvider(IUserStoragePathProvider userStoragePathProvider,
            ISerializationHelper serializationHelper)
        {
            this.userStoragePathProvider = userStoragePathProvider;
            this.serializationHelper = serializationHelper;
            // Only created here: collection runs on the first read of Value, and Lazy's default
            // mode lets a single thread run it when callers race.
            information = new Lazy<string>(InitializeInformation);
        }

        public virtual double? MemoryInGB { get; set; }
        public virtual string LorvinoStorageVolume { get; set; }
        public virtual double? SpaceOnDriveAtLorvinoStoragePathInMB { get; set; }
        public virtual VideoCardInformation[] VideoCards { get; set; }
        public virtual string WindowsVersion { get; set; }
        public virtual string CPU { get; set; }

        public virtual string GetInformation() => information.Value;

        public void Initialize() => GetInformation();

        private readonly Lazy<string> information;

        private string InitializeInformation() => InitializeData();

        private string InitializeData()
        {
            InitializeMemory();
            InitializeStorageRelatedData();
            InitializeWindowsVersion();
            InitializeVideoCards();
            InitializeCPU();

            // Serialization comes last so the instance handed to the helper already carries every
            // value the collectors set.
            return serializationHelper.Serialize(this);
        }

        private void InitializeCPU()
        {
            try
            {
                CPU = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            }
            catch
            {
                CPU = null;
            }
        }


        private void InitializeMemory()
        {
            try
            {
                // Sums the Capacity of every memory module and converts to GB, e.g. two
                // 8589934592-byte modules give 17179869184 / 1073741824 = 16.0. The seed of 0
                // makes no modules yield 0, not null; a missing Capacity fails the cast and lands
                // in the catch.
                MemoryInGB = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory")
                                 .Get()
                                 .OfType<ManagementObject>()
                                 .Select(t => (ulong) t["Capacity"])
                                 .Aggregate((ulong) 0, (current, next) => current + next)
                             / dividerToGB;
            }
            catch
            {
                MemoryInGB = null;
            }
        }

        private void InitializeStorageRelatedData()
        {
            try
            {
                // Reduces the storage root to a drive name, e.g. C:\Users\x\Data gives C:\ from
                // GetPathRoot and C: once the backslash is removed, the Name format of
                // Win32_LogicalDisk; a null root makes Replace throw into the catch.
                LorvinoStorageVolume = Path.GetPathRoot(userStoragePathProvider.LorvinoStorageRoot).Replace(@"\", @"");
                if (LorvinoStorageVolume != null)
                {
                    // Matches that drive case-insensitively and keeps only its free space in MB,
                    // so 53687091200 free bytes becomes 51200; two matches make SingleOrDefault
                    // throw, and no match leaves the earlier value.
                    var storageDrive = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk").Get()
                        .OfType<ManagementObject>()
                        .Select(t => new
                        {
                            FreeSpace = (ulong?) t["FreeSpace"] / dividerToMB,
                            Name = t["Name"].ToString(),
                            TotalSize = (ulong?) t["Size"] / dividerToMB
                        })
                        .SingleOrDefault(t => string.Equals(t.Name, LorvinoStorageVolume,
                                                  StringComparison.OrdinalIgnoreCase));
                    if (storageDrive != null) SpaceOnDriveAtLorvinoStoragePathInMB = storageDrive.FreeSpace;
                }
            }
            catch
            {
                SpaceOnDriveAtLorvinoStoragePathInMB = null;
            }
        }

        private void InitializeWindowsVersion()
        {
            try
            {
                // Takes the Caption of the first operating-system record, trimmed, with spaces
                // turned into underscores, e.g. "Microsoft Windows 10 Pro" becomes
                // "Microsoft_Windows_10_Pro"; no record gives null.
                WindowsVersion = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem").Get()
                                     .OfType<ManagementObject>()
                                     .Select(x => x.GetPropertyValue("Caption"))
                                     .FirstOrDefault()?.ToString().Trim()
                                     .Replace(" ", "_");
            }
            catch
            {
                WindowsVersion = null;
            }
        }

        private void InitializeVideoCards()
        {
            try
            {
                // One entry per display adapter, with AdapterRAM parsed from its string form into
                // MB, so 4294967296 gives 4096; if any adapter lacks one of the three values, the
                // whole array becomes null.
                VideoCards = new ManagementObjectSearcher("SELECT Name, AdapterRAM, VideoModeDescription FROM Win32_VideoController")
                    .Get()
                    .OfType<ManagementObject>()
                    .Select(t => new VideoCardInformation
                    {
                        Name = t["Name"].ToString(), 
                        RamInMB = ulong.Parse(t["AdapterRAM"].ToString()) / dividerToMB, 
                        VideoModeDescription = t["VideoModeDescription"].ToString()
                    })
                    .ToArray();
            }
            catch
            {
                VideoCards = null;
            }
        }

        public class VideoCardInformation
        {
            public double RamInMB { get; set; }
            public string VideoModeDescription { get; set; }
            public string Name { get; set; }
        }
    }
}
