using System;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// An update found for the program: the running version and the one it updates to.
    /// </summary>
    public abstract class UpdateInfo
    {
        public Version InstalledVersion { get; set; }

        public Version UpdateVersion { get; set; }
    }
}
