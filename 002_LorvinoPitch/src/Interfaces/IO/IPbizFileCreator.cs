/*
 * Creates a pbiz file from a descriptor at a caller-given path and returns the export result
 * synchronously.
 */
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Interfaces.IO
{
    public interface IPbizFileCreator
    {
        ExportFileCreationResult CreatePbizFile(LorvinoDescriptor lorvinoDescriptor, string pbizFilePath);
    }
}
