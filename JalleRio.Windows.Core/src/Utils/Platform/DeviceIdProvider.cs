using System;
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// A random id made on the first run and kept in %LOCALAPPDATA%\&lt;the program's storage
    /// folder&gt;\DeviceId. When it cannot be stored, the id made for this run is used.
    /// </summary>
    public class DeviceIdProvider : IDeviceIdProvider
    {
        public const string DeviceIdFileName = "DeviceId";

        private readonly Lazy<string> deviceId;

        public DeviceIdProvider(IStorageIdentifierProvider storageIdentifierProvider)
        {
            deviceId = new Lazy<string>(() => ReadOrCreate(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                storageIdentifierProvider.RootFolderName, DeviceIdFileName)));
        }

        public string DeviceId => deviceId.Value;

        public static string ReadOrCreate(string path)
        {
            try
            {
                var stored = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                if (Guid.TryParse(stored, out _))
                {
                    return stored;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Made anew below.
            }

            var id = Guid.NewGuid().ToString("D");
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, id);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Kept for this run only.
            }

            return id;
        }
    }
}
