using System;
using System.IO;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// What to export to a file, and where.
    /// </summary>
    public class LorvinoFileExportOptions
    {
        /// <param name="lorvinoDescriptor">The presentation to export.</param>
        /// <param name="selectedFilePath">The path the user chose.</param>
        /// <param name="extension">The export's extension with its dot, e.g. ".pbizw"; it is
        /// appended to the chosen path when the path does not end with it.</param>
        public LorvinoFileExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath, string extension)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            FileName = string.IsNullOrEmpty(extension) ||
                       string.Equals(Path.GetExtension(selectedFilePath), extension, StringComparison.OrdinalIgnoreCase)
                ? selectedFilePath
                : selectedFilePath + extension;
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        /// <summary>
        /// The full path of the file to write.
        /// </summary>
        public string FileName { get; }
    }
}
