/*
 * Reports PEZ import and export as unavailable through IsAvailable returning false. Every
 * operation throws NotSupportedException, so a caller that invokes one without checking
 * availability fails at once.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Utils.IO
{
    public class PezFunctionality :
        IPezFileImporter,
        IPezFileExporter
    {
        public bool IsAvailable => false;

        public Task ExportToPezAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            throw new NotSupportedException();
        }

        public Task Import()
        {
            throw new NotSupportedException();
        }

        public Task ImportDroppedPezFile(string pezFilePath)
        {
            throw new NotSupportedException();
        }

        public void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            throw new NotSupportedException();
        }
    }
}
