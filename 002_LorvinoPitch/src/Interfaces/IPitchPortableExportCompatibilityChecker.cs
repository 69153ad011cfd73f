/*
 * Asynchronously checks whether a Lorvino is compatible with portable export, returning a result
 * enum.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchPortableExportCompatibilityChecker
    {
        Task<PitchPortableCompatibilityCheckResult> CheckCompatibilityAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
